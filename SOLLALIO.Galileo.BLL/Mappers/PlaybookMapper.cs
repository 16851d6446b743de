/*
 * Maps playbooks between entity and DTO. DTO-to-entity only pushes each DTO commitment onto the
 * matching commitment of a saved playbook through CommitmentMapper. Entity-to-DTO builds a full
 * DTO with owner, team assessment and converted commitments.
 */
using System;
using System.Linq;
using SOLLALIO.Framework;
using SOLLALIO.Galileo.Model;
using EBLL = SOLLALIO.Galileo.Entity;

namespace SOLLALIO.Galileo.BLL.Mappers
{
    public static class PlaybookMapper
    {
        public static EBLL.Playbook Convert(PlaybookDTO dto, EBLL.Playbook entity)
        {
            if (dto == null) return null;

            if (entity == null || entity.Id == 0) throw new RecordValidationException("Playbook entity must be a saved, database entity.");

            // Commitments are matched by Id; SingleOrDefault throws if two entity commitments
            // share an Id, and a missing match passes null, which CommitmentMapper rejects.
            dto.Commitments?.ToList().ForEach(c =>
            {
                var entityCommit = entity.Commitments.SingleOrDefault(x => x.Id.Equals(c.Id));

                CommitmentMapper.Convert(c, entityCommit);
            });

            return entity;
        }

        public static PlaybookDTO Convert(EBLL.Playbook entity, PlaybookDTO dto = null)
        {
            if (entity == null) return null;

            if (dto == null) dto = new PlaybookDTO();

            dto.Created = entity.Created;
            dto.Id = entity.Id;
            dto.LastUpdated = entity.LastUpdated;

            dto.OwnerName = entity.Owner?.FullName;
            // With no owner, OwnerId falls back to 0 and OwnerName is null.
            dto.OwnerId = entity.Owner?.Id ?? 0;

            dto.TeamAssessment = TeamAssessmentMapper.Convert(entity.TeamAssessment);
            dto.TeamName = entity.TeamAssessment?.Team?.Name;

            // Select is deferred, so commitments are converted each time the DTO's sequence is
            // enumerated, not here.
            dto.Commitments = entity.Commitments?.Select(
                x => CommitmentMapper.Convert(x)
            );

            dto.IsArchived = entity.IsArchived;

            return dto;
        }
    }
}
