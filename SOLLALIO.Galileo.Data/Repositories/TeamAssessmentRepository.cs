using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using SOLLALIO.Galileo.Entity;

namespace SOLLALIO.Galileo.Data.Repositories
{
    /// <summary>
    /// Team assessment repository
    /// </summary>
    public class TeamAssessmentRepository
        : GenericRepository<ApplicationDataContext, TeamAssessment>, ITeamAssessmentRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TeamAssessmentRepository"/> class with the specified dependences.
        /// </summary>
        /// <param name="context">The application database context.</param>
        public TeamAssessmentRepository(ApplicationDataContext context)
            : base(context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
        }

        /// <summary>
        /// Gets all assessments for team.
        /// </summary>
        /// <param name="teamId">The team identifier.</param>
        /// <returns>The assessments for the given team.</returns>
        public IEnumerable<Assessment> GetAllAssessmentsForTeam(int teamId)
        {
            // Assessments with no completion date sort as DateTime.MinValue, so they come before
            // completed ones; equal dates are then ordered by name. Only this team's assessments
            // count for the order. The query is returned unexecuted and runs only when the caller
            // enumerates it, so the context must still be alive then. EF6 cannot filter an Include,
            // so the team's assessments are loaded into the context first and fill in the
            // TeamAssessments of the assessments read below.
            this.context.Set<TeamAssessment>().Where(ta => ta.TeamId == teamId).Load();
            return this.context
                .Assessments
                .Where(a => a.IsEnabled)
                .OrderBy(a => a.TeamAssessments.Where(ta => ta.TeamId == teamId).Min(ta => ta.Completed ?? DateTime.MinValue)).ThenBy(a => a.Name);
        }

        /// <summary>
        /// This static logger is separate from the base class loggers, so entries written here
        /// carry this class's name.
        /// </summary>
        protected static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
