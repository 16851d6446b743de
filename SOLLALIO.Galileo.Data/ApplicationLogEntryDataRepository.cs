using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLLALIO.Framework.Data;
using SOLLALIO.Galileo.Entity;

namespace SOLLALIO.Galileo.Data
{
    /// <summary>
    /// Application Log Entry Data Repository provides access to data stored in the database with ApplicationLogEntry
    /// domain class.
    /// </summary>
    public class ApplicationLogEntryDataRepository : DataRepositoryBase<ApplicationLogEntry>
    {
        #region Private Fields

        private readonly ApplicationDataContextFactory _applicationDataContextFactory;

        #endregion Private Fields

        #region Constructor(s)

        /// <summary>
        /// Instantiates ApplicationLogEntryDataRepository with a given set of context policies.
        /// </summary>
        /// <param name="contextFactory">Set of resource context factories.</param>
        public ApplicationLogEntryDataRepository(
            ApplicationDataContextFactory contextFactory)
            : base(contextFactory)
        {
            _applicationDataContextFactory = contextFactory;
        }

        #endregion Constructor(s)

        #region Public Methods

        public List<ApplicationLogEntry> GetAll(string source, int eventId, int level)
        {
            // The query is built as an expression. Whether this comparison overload applies
            // depends on how the base class runs it; EF6 LINQ to Entities does not accept the
            // StringComparison overload.
            return GetAll(al => al.Source.Equals(source, StringComparison.InvariantCultureIgnoreCase) 
                && al.EventId == eventId 
                && al.Level == level);
        }

        public List<ApplicationLogEntry> GetAll(string source, int level)
        {
            return GetAll(al => al.Source.Equals(source, StringComparison.InvariantCultureIgnoreCase) 
                && al.Level == level);
        }

        /// <summary>
        /// Retrieves all log entries created on or after the specified date and time (in UTC).  The retrieved log entries
        /// are all at the specified verbosity level (default, 0) or above.
        /// </summary>
        /// <param name="createDateUTC">
        /// Date and time (in UTC) that log entries were created after.
        /// </param>
        /// <returns>
        /// List of log entries created on or after the specified date and time (in UTC).
        /// </returns>
        public List<ApplicationLogEntry> GetAllAfter(DateTime createDateUTC)
        {
            // Level 0 and above, so every non-negative level is returned.
            return GetAllAfter(createDateUTC, 0);
        }

        /// <summary>
        /// Retrieves all log entries created on or after the specified date and time (in UTC) and created at the
        /// specified verbositylevel or above.
        /// </summary>
        /// <param name="createDateUTC">
        /// Date and time (in UTC) that log entries were created after.
        /// </param>
        /// <param name="level">
        /// Specified log level/verbosity.
        /// </param>
        /// <returns>
        /// List of log entries created on or after the specified date and time (in UTC).
        /// </returns>
        public List<ApplicationLogEntry> GetAllAfter(DateTime createDateUTC, int level)
        {
            // Both bounds are inclusive. For example, 2020-01-01T00:00Z with level 2 returns
            // entries at that instant or later whose level is 2 or higher.
            return GetAll(al => al.DateCreatedUTC >= createDateUTC && al.Level >= level);
        }

        /// <summary>
        /// Retrieves all log entries created on or after the specified date and time (in UTC) asynchronously.  The
        /// retrieved log entries are all at the verbosity level (default, 0) or above.
        /// </summary>
        /// <param name="createDateUTC">
        /// Date and time (in UTC) that log entries were created after.
        /// </param>
        /// <returns>
        /// Task containing list of log entries created on or after the specified date and time (in UTC).
        /// </returns>
        public Task<List<ApplicationLogEntry>> GetAllAfterAsync(DateTime createDateUTC)
        {
            return GetAllAfterAsync(createDateUTC, 0);
        }

        /// <summary>
        /// Retrieve all log entries created on or after the specified data and time (in UTC) and created at the
        /// specified verbosity or above asynchronously.
        /// </summary>
        /// <param name="createDateUTC">
        /// Date and time (in UTC) that log entries were created after.
        /// </param>
        /// <param name="level">
        /// Specified log level/verbosity.
        /// </param>
        /// <returns>
        /// Task containing list of log entries created on or after the specified date and time (in UTC).
        /// </returns>
        public Task<List<ApplicationLogEntry>> GetAllAfterAsync(DateTime createDateUTC, int level)
        {
            // Runs the synchronous query on a thread-pool thread; the database call itself is not
            // asynchronous.
            return Task.Run(() => { return this.GetAllAfter(createDateUTC, level); });
        }

        public Task<List<ApplicationLogEntry>> GetAllAsync(string source, int eventId, int level)
        {
            return Task.Run(() => { return this.GetAll(source, eventId, level); });
        }

        public Task<List<ApplicationLogEntry>> GetAllAsync(string source, int level)
        {
            return Task.Run(() => { return this.GetAll(source, level); });
        }

        /// <summary>
        /// Retrieves all log entries created on or before the specified date and time (in UTC).  The retrieved log
        /// entries are all at the specified verbosity level (default, 0) or above.
        /// </summary>
        /// <param name="createDateUTC">
        /// Date and time (in UTC) that log entries were created before.
        /// </param>
        /// <returns>
        /// List of log entries created on or before the specified date and time (in UTC).
        /// </returns>
        public List<ApplicationLogEntry> GetAllBefore(DateTime createDateUTC)
        {
            return GetAllBefore(createDateUTC, 0);
        }

        /// <summary>
        /// Retrieves all log entries created on or before the specified date and time (in UTC) and created at the
        /// specified verbosity level or above.
        /// </summary>
        /// <param name="createDateUTC">
        /// Date and time (in UTC) that log entries were created before.
        /// </param>
        /// <param name="level">
        /// Specified log level/verbosity.
        /// </param>
        /// <returns>
        /// List of log entries created on or before the specified date and time (in UTC).
        /// </returns>
        public List<ApplicationLogEntry> GetAllBefore(DateTime createDateUTC, int level)
        {
            // Inclusive upper bound; level acts as a minimum, as in GetAllAfter.
            return GetAll(al => al.DateCreatedUTC <= createDateUTC && al.Level >= level);
        }

        /// <summary>
        /// Retrieves asynchronously all log entries created on or before the specified date and time (in UTC) asynchronously.  The
        /// retrieved log entries are all at the verbosity level (default, 0) or above.
        /// </summary>
        /// <param name="createDateUTC">
        /// Date and time (in UTC) that log entries were created before.
        /// </param>
        /// <returns>
        /// List of log entries created on or before the specified date and time (in UTC).
        /// </returns>
        public Task<List<ApplicationLogEntry>> GetAllBeforeAsync(DateTime createDateUTC)
        {
            return GetAllBeforeAsync(createDateUTC, 0);
        }

        /// <summary>
        /// Retrieves asynchronously all log entries created on or before the specified date and time (in UTC) and created at the
        /// specified verbosity level or above.
        /// </summary>
        /// <param name="createDateUTC">
        /// Date and time (in UTC) that log entries were created before.
        /// </param>
        /// <param name="level">
        /// Specified log level/verbosity.
        /// </param>
        /// <returns>
        /// List of log entries created on or before the specified date and time (in UTC).
        /// </returns>
        public Task<List<ApplicationLogEntry>> GetAllBeforeAsync(DateTime createDateUTC, int level)
        {
            return Task.Run(() => { return this.GetAllBefore(createDateUTC, level); });
        }

        /// <summary>
        /// Retrieves all log entries created on or after a specified start date and on or before a specified end date.
        /// The retrieved log entries are all at the verbosity level (default, 0) or above.
        /// </summary>
        /// <param name="startDate">
        /// Start of date range.
        /// </param>
        /// <param name="endDate">
        /// End of date range.
        /// </param>
        /// <returns>
        /// List of log entries created on or after the specified start date and on or before the specified end date.
        /// </returns>
        public List<ApplicationLogEntry> GetAllBetween(DateTime startDate, DateTime endDate)
        {
            return GetAllBetween(startDate, endDate, 0);
        }

        /// <summary>
        /// Retrieves all log entries created on or after a specified start date and on or before a specified end date
        /// and created at the specified verbosity level or above.
        /// </summary>
        /// <param name="startDate">
        /// Start of date range.
        /// </param>
        /// <param name="endDate">
        /// End of date range.
        /// </param>
        /// <param name="level">
        /// Specified log level/verbosity.
        /// </param>
        /// <returns>
        /// List of log entries created on or after the specified start date and on or before the specified end date.
        /// </returns>
        public List<ApplicationLogEntry> GetAllBetween(DateTime startDate, DateTime endDate, int level)
        {
            // Both ends are inclusive. If startDate is later than endDate, no rows match and the
            // list is empty.
            return GetAll(al => al.Level >= level && al.DateCreatedUTC <= endDate && al.DateCreatedUTC >= startDate);
        }

        /// <summary>
        /// Retrieves all log entries created on or after a specified start date and on or before a specified end date.
        /// The retrieved log entries are all at the verbosity level (default, 0) or above.
        /// </summary>
        /// <param name="startDate">
        /// Start of date range.
        /// </param>
        /// <param name="endDate">
        /// End of date range.
        /// </param>
        /// <returns>
        /// List of log entries created on or after the specified start date and on or before the specified end date.
        /// </returns>
        public Task<List<ApplicationLogEntry>> GetAllBetweenAsync(DateTime startDate, DateTime endDate)
        {
            return GetAllBetweenAsync(startDate, endDate, 0);
        }

        /// <summary>
        /// Retrieves all log entries created on or after a specified start date and on or before a specified end date
        /// and created at the specified verbosity level or above.
        /// </summary>
        /// <param name="startDate">
        /// Start of date range.
        /// </param>
        /// <param name="endDate">
        /// End of date range.
        /// </param>
        /// <param name="level">
        /// Specified log level/verbosity.
        /// </param>
        /// <returns>
        /// List of log entries created on or after the specified start date and on or before the specified end date.
        /// </returns>
        public Task<List<ApplicationLogEntry>> GetAllBetweenAsync(DateTime startDate, DateTime endDate, int level)
        {
            // Same thread-pool wrapping as the other Async overloads.
            return Task.Run(() => { return this.GetAllBetween(startDate, endDate, level); });
        }

        #endregion Public Methods
        #region DataRepositoryBase<ApplicationLogEntry> Overrides

        /// <summary>
        /// Registers included method expressions for the data accessed using this repository.
        /// </summary>
        protected override void RegisterIncludes()
        {
        }

        #endregion DataRepositoryBase<ApplicationLogEntry> Overrides
    }
}
