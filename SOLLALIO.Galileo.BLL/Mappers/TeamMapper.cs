/*
 * Maps a team entity to a new DTO, and copies a DTO's editable fields back onto a saved team
 * entity.
 */
using SOLLALIO.Framework;
using SOLLALIO.Galileo.Entity;
using SOLLALIO.Galileo.Model;

namespace SOLLALIO.Galileo.BLL.Mappers
{
    public static class TeamMapper
    {
        public static TeamDTO Convert(Team team)
        {
            if (team == null)
            {
                return null;
            }

            var dto = new TeamDTO()
            {
                Id = team.Id,
                Name = team.Name,
                Info = team.Info
            };

            return dto;
        }

        public static Team Convert(TeamDTO dto, Team entity)
        {
            if (dto == null)
            {
                return null;
            }

            // Id 0 marks an unsaved entity, so only stored teams are accepted and anything else
            // throws RecordValidationException.
            if (entity == null || entity.Id == 0)
            {
                throw new RecordValidationException("Team entity must be a saved, database entity.");
            }

            // Id is kept from the entity, so a DTO Id never changes which record is written.
            entity.Name = dto.Name;
            entity.Info = dto.Info;

            return entity;
        }
    }
}
