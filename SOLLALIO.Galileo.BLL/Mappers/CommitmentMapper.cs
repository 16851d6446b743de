/*
 * Maps commitments between entity and DTO and translates between the DTO Status and entity
 * PlaybookStatus enums. The DTO-to-entity direction updates an existing, saved entity in place,
 * while the entity-to-DTO direction fills a supplied DTO or a new one.
 */
using SOLLALIO.Galileo.Model;
using SOLLALIO.Framework;
using System;
using SOLLALIO.Galileo.Entity;

namespace SOLLALIO.Galileo.BLL.Mappers
{
    public class CommitmentMapper
    {
        public static Entity.Commitment Convert(CommitmentDTO dto, Entity.Commitment entity)
        {
            if (dto == null) return null;

            // A null entity or an Id of 0 throws, so this overload only updates commitments that
            // already exist and never creates one.
            if (entity == null || entity.Id == 0) throw new RecordValidationException("Commitment entity must be a saved, database entity.");

            entity.CategoryId = dto.CategoryId;
            entity.Description = dto.Description;
            entity.DueDate = dto.DueDate;
            entity.Name = dto.Name;
            // Status values other than Complete and InProgress all map to PLANNED.
            entity.Status = Convert(dto.Status);
            entity.QuestionId = dto.QuestionId;

            return entity;
        }

        public static PlaybookStatus Convert(Status commitmentStatus)
        {
            if (commitmentStatus.Equals(Status.Complete)) return PlaybookStatus.IMPLEMENTED;
            else if (commitmentStatus.Equals(Status.InProgress)) return PlaybookStatus.IN_PROGRESS;
            else return PlaybookStatus.PLANNED;
        }

        public static CommitmentDTO Convert(Entity.Commitment entity, CommitmentDTO dto = null)
        {
            if (entity == null) return null;

            // A DTO passed in is overwritten field by field, and that same instance is returned.
            if (dto == null) dto = new CommitmentDTO();

            dto.Created = entity.Created;
            dto.Id = entity.Id;
            dto.DueDate = entity.DueDate;
            dto.Name = entity.Name;
            dto.Description = entity.Description;
            dto.QuestionId = entity.QuestionId;
            dto.CategoryId = entity.CategoryId;
            // CategoryName is null whenever Category is null, even though CategoryId is still
            // copied.
            dto.CategoryName = entity.Category?.Name;
            dto.Status = Convert(entity.Status);

            return dto;
        }

        public static Model.Status Convert(PlaybookStatus commitmentStatus)
        {
            // Any other value, including PLANNED, yields NotStarted. For example, a DTO status
            // other than Complete or InProgress goes to PLANNED on the way in and comes back as
            // NotStarted.
            if (commitmentStatus.Equals(PlaybookStatus.IMPLEMENTED)) return Model.Status.Complete;
            else if (commitmentStatus.Equals(PlaybookStatus.IN_PROGRESS)) return Model.Status.InProgress;
            else return Model.Status.NotStarted;
        }
    }
}
