/*
 * Converts assessments between the entity and DTO shapes in both directions, returning null for
 * null input. The two directions are not symmetric: entity-to-DTO also carries Id and team
 * assessments, while DTO-to-entity builds a fresh entity from the text fields alone.
 */
using System;
using System.Linq;
using SOLLALIO.Galileo.Entity;
using SOLLALIO.Galileo.Model;
using SOLLALIO.Framework;
using EBLL = SOLLALIO.Galileo.Entity;

namespace SOLLALIO.Galileo.BLL.Mappers
{
    public static class AssessmentMapper
    {
        public static AssessmentDTO Convert(EBLL.Assessment assessment)
        {
            if (assessment == null) return null;

            // A null TeamAssessments collection stays null in the DTO rather than becoming an
            // empty list; each element goes through TeamAssessmentMapper.
            var assessmentDto = new AssessmentDTO
            {
                Id = assessment.Id,
                Name = assessment.Name,
                Instructions = assessment.Instructions,
                PlaybookInstructions = assessment.PlaybookInstructions,
                TeamAssessments = assessment.TeamAssessments?.Select(ta => TeamAssessmentMapper.Convert(ta)).ToList()
            };
            return assessmentDto;
        }

        public static EBLL.Assessment Convert(AssessmentDTO dto)
        {
            if (dto == null) return null;

            // Only Name and the two instruction fields are copied, so Id and team assessments keep
            // the new entity's defaults.
            return new EBLL.Assessment()
            {
                Name = dto.Name,
                Instructions = dto.Instructions,
                PlaybookInstructions = dto.PlaybookInstructions,
            };
        }
    }
}
