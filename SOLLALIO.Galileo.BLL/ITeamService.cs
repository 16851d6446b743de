/*
 * Contract for creating, updating and finding teams; lookups and existence checks work by numeric
 * id or by name.
 */
using System.Collections.Generic;
using SOLLALIO.Galileo.Model;

namespace SOLLALIO.Galileo.BLL
{
    public interface ITeamService
    {
        void CreateTeam(TeamDTO team);

        TeamDTO GetById(int id);

        TeamDTO GetByName(string name);

        IEnumerable<TeamDTO> SearchByName(string name);

        bool TeamExists(string name);

        bool TeamExists(int id);

        void UpdateTeam(TeamDTO dto);
    }
}
