/*
 * Team assessment storage, plus a lookup of assessments for a team given its id.
 */
using System.Collections.Generic;
using SOLLALIO.Galileo.Entity;

namespace SOLLALIO.Galileo.Data.Repositories
{
    public interface ITeamAssessmentRepository : IRepository<TeamAssessment>
    {
        IEnumerable<Assessment> GetAllAssessmentsForTeam(int teamId);
    }
}
