/*
 * Maps team assessments between entity and DTO. Entity to DTO flattens team, assessment and owner
 * data into names and hands each response to TeamAssessmentResponseMapper; DTO to entity only
 * writes answers onto already saved responses.
 */
using System.Linq;
using SOLLALIO.Framework;
using SOLLALIO.Galileo.Entity;
using SOLLALIO.Galileo.Model;

namespace SOLLALIO.Galileo.BLL.Mappers
{
    public static class TeamAssessmentMapper
    {
        public static TeamAssessment Convert(TeamAssessmentDTO dto, TeamAssessment entity)
        {
            if (dto == null)
            {
                return null;
            }

            if (entity == null || entity.Id == 0)
            {
                throw new RecordValidationException("TeamAssessment entity must be a saved, database entity.");
            }

            // Updates each saved response in place, matched by QuestionId; ToList forces the lazy
            // Select to run. A question with no matching response reaches the response mapper as
            // null and throws there, and two responses with the same QuestionId make
            // SingleOrDefault throw.
            dto.Questions?
                .Select(q => TeamAssessmentResponseMapper.Convert(q, entity.Responses.SingleOrDefault(r => r.QuestionId == q.QuestionId)))
                .ToList();

            return entity;
        }

        public static TeamAssessmentDTO Convert(TeamAssessment entity, TeamAssessmentDTO dto = null)
        {
            if (entity == null)
            {
                return null;
            }

            dto = dto ?? new TeamAssessmentDTO();

            dto.TeamId = entity.TeamId;
            dto.TeamName = entity.Team?.Name;
            dto.TeamInfo = entity.Team?.Info;
            dto.TeamAssessmentId = entity.Id;
            dto.AssessmentName = entity.Assessment?.Name;
            dto.AssessmentId = entity.AssessmentId;
            dto.Owner = entity.Owner?.FullName;
            dto.Started = entity.Started;
            dto.LastUpdated = entity.LastUpdated;
            dto.Completed = entity.Completed;
            dto.Score = entity.Score;
            // Lazy: responses are mapped only when Questions is enumerated.
            dto.Questions = entity.Responses?.Select(r => TeamAssessmentResponseMapper.Convert(r));
            // A team assessment without a playbook shows PlaybookId 0.
            dto.PlaybookId = entity.PlaybookId ?? 0;

            return dto;
        }
    }
}
