/*
 * Maps one team assessment response to a question DTO with its answer options, and writes a chosen
 * answer back onto a saved response. Missing navigation data becomes null names or -1 orders
 * instead of an exception.
 */
using System.Linq;
using SOLLALIO.Framework;
using SOLLALIO.Galileo.Entity;
using SOLLALIO.Galileo.Model;

namespace SOLLALIO.Galileo.BLL.Mappers
{
    public static class TeamAssessmentResponseMapper
    {
        public static QuestionDTO Convert(TeamAssessmentResponse entity, QuestionDTO dto = null)
        {
            if (entity == null)
            {
                return null;
            }

            dto = dto ?? new QuestionDTO();

            dto.CategoryName = entity.Question?.Category?.Name;
            // -1 marks an order that could not be read because Question or Category is not loaded;
            // the same holds for QuestionOrder.
            dto.CategoryOrder = entity.Question?.Category?.Order ?? -1;
            dto.QuestionId = entity.QuestionId;
            dto.Comment = entity.Comment;
            dto.QuestionOrder = entity.Question?.Order ?? -1;
            dto.QuestionText = entity.Question?.Text;
            // Uses the Answer overload below, which copies only id and text.
            dto.Answers = entity.Question?.Answers?.Select(a => Convert(a));
            // 0 means no answer has been selected yet.
            dto.SelectedAnswerId = entity.AnswerId ?? 0;

            return dto;
        }

        public static TeamAssessmentResponse Convert(QuestionDTO dto, TeamAssessmentResponse entity)
        {
            if (dto == null)
            {
                return null;
            }

            if (entity == null || entity.Id == 0)
            {
                throw new RecordValidationException("TeamAssessmentResponse entity must be a saved, database entity.");
            }

            // Answer and comment are written together and only for a real selection:
            // SelectedAnswerId 0 with a comment leaves the entity unchanged, so that comment is
            // dropped.
            if (dto.SelectedAnswerId > 0)
            {
                entity.AnswerId = dto.SelectedAnswerId;
                entity.Comment = dto.Comment;
            }

            return entity;
        }

        public static AnswerDTO Convert(Answer entity, AnswerDTO dto = null, bool includePoints = false)
        {
            if (entity == null)
            {
                return null;
            }

            dto = dto ?? new AnswerDTO();

            dto.AnswerId = entity.Id;
            dto.AnswerText = entity.Text;

            return dto;
        }
    }
}
