/*
 * Exposes HTTP endpoints for listing, reading, creating, updating and deleting application log
 * entries, each backed by ApplicationLogEntry or ApplicationLogEntryCollection objects that load,
 * save and delete themselves. Every synchronous action wraps its storage work in try/catch, writes
 * an entry through LogProvider.Instance with a 10xx event code, and answers with a 400 and a
 * generic message instead of letting the exception escape. Each async route only runs its
 * synchronous counterpart inside Task.Run, so both routes give the same results. Input checks come
 * before any storage call: ids must be positive, POST bodies must not carry an id, and PUT bodies
 * must carry the route id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using SOLLALIO.Galileo.BLL;
using SOLLALIO.Galileo.WebAPI.Filters;
using SOLLALIO.Framework;
using SOLLALIO.Framework.Data;
using SOLLALIO.Framework.Logging;

namespace SOLLALIO.Galileo.WebAPI.Tests
{
    /// <summary>
    /// All routes below are relative to this prefix; because of the {id:int} constraints, a
    /// non-integer id never reaches these actions.
    /// </summary>
    [RoutePrefix("api/ApplicationLogEntries")]
    [ExceptionHandler("SOLLALIO.Galileo.BLL.Controllers.ApplicationLogEntriesController", 1000, "Exception occurred in ApplicationLogEntriesController - [GET] /api/ApplicationLogEntries")]
    public class ApplicationLogEntriesController : ApiController
    {
        /// <summary>
        /// Passed to each action's ExceptionHandler attribute; the log calls inside the actions use
        /// GetType().FullName instead, so the two record different source names.
        /// </summary>
        private const string ClassName = "SOLLALIO.Galileo.BLL.Controllers.ApplicationLogEntriesController";


        /// <summary>
        /// Holds no fields, so instances share no state; each action builds its own business
        /// objects.
        /// </summary>
        public ApplicationLogEntriesController()
        {
        }

        // [GET] /api/ApplicationLogEntries
        [HttpGet]
        [Route("")]
        [ResponseType(typeof(IEnumerable<ApplicationLogEntry>))]
        [ExceptionHandler(ClassName, 1010, "Exception occurred during retrieval of all ApplicationLogEntries - [GET] /api/ApplicationLogEntries")]
        public IHttpActionResult Get()
        {
            // Any failure inside Load is logged with code 1011 and becomes the 400 below rather
            // than reaching the caller.
            try
            {
                // Load fills the collection in place, and it is returned as the body only after
                // Load completes.
                var item = new ApplicationLogEntryCollection();
                item.Load();
                return Ok(item);
            }
            catch (Exception ex)
            {
                LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, GetType().FullName, 1011, "Error encountered during retrieval of ApplicationLogEntries collection.", ex));
            }
            // Reached only after the catch has run, since the try block always returns on success.
            return BadRequest("Error retrieving ApplicationLogEntries. Please try again later or contact your system administrator.");
        }

        // [GET] /api/ApplicationLogEntries/async
        [HttpGet]
        [Route("async")]
        [ResponseType(typeof(IEnumerable<ApplicationLogEntry>))]
        [ExceptionHandler(ClassName, 1010, "Exception occurred during retrieval of all ApplicationLogEntries - [GET] /api/ApplicationLogEntries")]
        public Task<IHttpActionResult> GetAsync()
        {
            // Task.Run moves the blocking Get onto a thread-pool thread; the work inside stays
            // synchronous, so this adds no concurrency to the storage call.
            return Task.Run(() => Get());
        }

        // [GET] /api/ApplicationLogEntries/{id}
        [HttpGet]
        [Route("{id:int}")]
        [ResponseType(typeof(ApplicationLogEntry))]
        [ExceptionHandler(ClassName, 1020, "Exception occurred during retrieval of identified ApplicationLogEntry - [GET] /api/ApplicationLogEntries/{id}")]
        public IHttpActionResult Get(int id)
        {
            try
            {
                // Zero and negative ids are thrown into the general catch below, so they are
                // logged with code 1022 and get the same 400 as a storage failure.
                if (id <= 0) throw new ArgumentOutOfRangeException("id");
                var item = new ApplicationLogEntry();
                item.LoadById(id);
                return Ok(item);
            }
            catch (RecordNotFoundException ex)
            {
                // A missing record is logged separately with code 1021 but still ends in the
                // shared 400 below, not a 404.
                LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, GetType().FullName, 1021, string.Format("Error encountered during retrieval of ApplicationLogEntry with Id '{0}'. ApplicationLogEntry does not exist in the collection.", id), ex));
            }
            catch (Exception ex)
            {
                LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, GetType().FullName, 1022, string.Format("Error encountered during retrieval of ApplicationLogEntry with Id '{0}'.", id), ex));
            }
            return BadRequest("Error retrieving ApplicationLogEntry. Please try again later or contact your system administrator.");
        }

        // [GET] /api/ApplicationLogEntries/async/{id}
        [HttpGet]
        [Route("async/{id:int}")]
        [ResponseType(typeof(ApplicationLogEntry))]
        [ExceptionHandler(ClassName, 1020, "Exception occurred during retrieval of identified ApplicationLogEntry - [GET] /api/ApplicationLogEntries/{id}")]
        public Task<IHttpActionResult> GetAsync(int id)
        {
            return Task.Run(() => Get(id));
        }

        // [POST] api/ApplicationLogEntries
        [HttpPost]
        [Route("")]
        [ResponseType(typeof(ApplicationLogEntry))]
        [ExceptionHandler(ClassName, 1030, "Exception occurred while adding a ApplicationLogEntry - [POST] /api/ApplicationLogEntries")]
        public IHttpActionResult Post(ApplicationLogEntry data)
        {
            // A new entry must not arrive with an id; a body with Id 5, for example, gets a bare
            // 400 and a 1031 warning before model validation is even checked.
            if ((data == null) || (data.Id > 0))
            {
                LogProvider.Instance.Log(new LogEntry(LogLevel.Warning, DateTime.UtcNow, GetType().FullName, 1031, "Attempt to create a ApplicationLogEntry with invalid or inconsistent data."));
                return BadRequest();
            }
            // The model state errors are sent back so the caller can see which fields failed.
            if (!ModelState.IsValid)
            {
                LogProvider.Instance.Log(new LogEntry(LogLevel.Warning, DateTime.UtcNow, GetType().FullName, 1032, "Attempt to save a ApplicationLogEntry with an invalid model state."));
                return BadRequest(ModelState);
            }
            try
            {
                // Fields are copied onto a fresh object, so only these seven properties are taken
                // from the request body.
                var item = new ApplicationLogEntry();
                item.EventId = data.EventId;
                item.Timestamp = data.Timestamp;
                item.Source = data.Source;
                item.SessionDetails = data.SessionDetails;
                item.Message = data.Message;
                item.Level = data.Level;
                item.Exception = data.Exception;

                // The saved object, not the request body, is returned, so any values set during
                // Save appear in the response.
                item.Save();
                return Ok(item);
            }
            catch (Exception ex)
            {
                LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, GetType().FullName, 1033, "Error encountered during post of ApplicationLogEntry.", ex));
            }
            return BadRequest("Error saving item. Please try again later or contact your system administrator.");
        }

        // [POST] api/ApplicationLogEntries/async
        [HttpPost]
        [Route("async")]
        [ResponseType(typeof(ApplicationLogEntry))]
        [ExceptionHandler(ClassName, 1030, "Exception occurred while posting a ApplicationLogEntry - [POST] /api/ApplicationLogEntries")]
        public Task<IHttpActionResult> PostUserAsync(ApplicationLogEntry data)
        {
            // Runs Post on a pool thread and returns its result unchanged.
            return Task.Run(() => Post(data));
        }

        // [PUT] api/ApplicationLogEntries/{id}
        [HttpPut]
        [Route("{id:int}")]
        [ResponseType(typeof(ApplicationLogEntry))]
        [ExceptionHandler(ClassName, 1040, "Exception occurred while putting a ApplicationLogEntry - [PUT] /api/ApplicationLogEntries")]
        public IHttpActionResult Put(int id, [FromBody]ApplicationLogEntry data)
        {
            // The body's Id must equal the route id; PUT /api/ApplicationLogEntries/7 with Id 8,
            // for example, is refused with a bare 400 and a 1041 warning.
            if ((data == null) || (data.Id != id))
            {
                LogProvider.Instance.Log(new LogEntry(LogLevel.Warning, DateTime.UtcNow, GetType().FullName, 1041, "Attempt to update a ApplicationLogEntry with invalid or inconsistent ApplicationLogEntry data."));
                return BadRequest();
            }
            if (!ModelState.IsValid)
            {
                LogProvider.Instance.Log(new LogEntry(LogLevel.Warning, DateTime.UtcNow, GetType().FullName, 1042, "Attempt to save a ApplicationLogEntry with an invalid model state."));
                return BadRequest(ModelState);
            }
            try
            {
                // The stored record is loaded first, so Save works on the existing entry; any
                // exception LoadById throws for an unknown id is caught below and logged with
                // 1043.
                var item = new ApplicationLogEntry();
                item.LoadById(id);
                item.EventId = data.EventId;
                item.Timestamp = data.Timestamp;
                item.Source = data.Source;
                item.SessionDetails = data.SessionDetails;
                item.Message = data.Message;
                item.Level = data.Level;
                item.Exception = data.Exception;

                item.Save();
                return Ok(item);
            }
            catch (Exception ex)
            {
                LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, GetType().FullName, 1043, "Error encountered during put of ApplicationLogEntry.", ex));
            }
            return BadRequest("Error saving ApplicationLogEntry. Please try again later or contact your system administrator.");
        }

        // [PUT] api/ApplicationLogEntries/async/{id}
        [HttpPut]
        [Route("async/{id:int}")]
        [ResponseType(typeof(ApplicationLogEntry))]
        [ExceptionHandler(ClassName, 1040, "Exception occurred while putting a ApplicationLogEntry - [PUT] /api/ApplicationLogEntries")]
        public Task<IHttpActionResult> PutAsync(int id, [FromBody]ApplicationLogEntry data)
        {
            // Runs Put on a pool thread and returns its result unchanged.
            return Task.Run(() => Put(id, data));
        }

        // [DELETE] api/ApplicationLogEntries/{id}
        [HttpDelete]
        [Route("{id:int}")]
        [ExceptionHandler(ClassName, 1050, "Exception occurred while deleting a ApplicationLogEntry  - [DELETE] /api/ApplicationLogEntries")]
        public IHttpActionResult Delete(int id)
        {
            try
            {
                // As in Get, a non-positive id is thrown into the general catch and logged with
                // code 1052.
                if (id <= 0) throw new ArgumentOutOfRangeException("id");
                var item = new ApplicationLogEntry();
                item.LoadById(id);
                // A record that comes back with a non-positive Id gets a 400 with no delete and no
                // log entry.
                if ((item == null) || (item.Id <= 0) || item.Equals(null))
                {
                    return BadRequest("Error retrieving ApplicationLogEntry. Please try again later or contact your system administrator.");
                }
                // Delete runs only after a successful load; success returns an empty 200.
                item.Delete();
                return Ok();
            }
            catch (RecordNotFoundException ex)
            {
                // LoadById reports a missing record this way; it is logged with 1051 and answered
                // with the shared 400 below.
                LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, GetType().FullName, 1051,
                    string.Format("Error encountered during deletion of ApplicationLogEntry with id '{0}'. User does not exist in the collection.", id), ex));
            }
            catch (Exception ex)
            {
                LogProvider.Instance.Log(new LogEntry(LogLevel.Error, DateTime.UtcNow, GetType().FullName, 1052,
                    string.Format("Error encountered during deletion of ApplicationLogEntry with id '{0}'.", id), ex));
            }
            return BadRequest("Error deleting ApplicationLogEntry. Please try again later or contact your system administrator.");
        }

        // [DELETE] api/ApplicationLogEntries/async/{id}
        [HttpDelete]
        [Route("async/{id:int}")]
        public Task<IHttpActionResult> DeleteAsync(int id)
        {
            // Runs Delete on a pool thread; unlike the other async wrappers, this route declares
            // no ResponseType or ExceptionHandler attribute.
            return Task.Run(() => Delete(id));
        }
    }
}
