/*
 * Serves playbooks and their commitments under api/playbooks, plus a list of playbooks per
 * assessment, all through one injected IPlaybookService. Each action calls the service, logs the
 * outcome and maps exceptions to status codes. RecordNotFoundException becomes 404 and
 * RecordValidationException becomes 400, each with the exception message as the body, and anything
 * else is logged as an error and becomes 500. Creating a playbook returns 201 with a Location
 * built from the named route on Get(int id). Updates first check that the URL id matches the body
 * id. Sharing re-reads the playbook so the reply shows its state after the share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using System.Web.Http.Description;

using NLog;
using Newtonsoft.Json;

using SOLLALIO.Framework;
using SOLLALIO.Galileo.BLL;
using SOLLALIO.Galileo.Model;
using SOLLALIO.Galileo.WebAPI.Filters;

namespace SOLLALIO.Galileo.WebAPI.Controllers
{
    /// <summary>
    /// Every action needs an authenticated caller; attribute routes are relative to api/playbooks
    /// unless they start with a tilde.
    /// </summary>
    [Authorize]
    [RoutePrefix("api/playbooks")]
    public class PlaybookController : ApiController
    {
        protected static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The service is the only state the actions use, and it is set once in the constructor.
        /// </summary>
        private readonly IPlaybookService _playbookService;

        /// <summary>
        /// Rejecting a null service here makes a wiring problem surface when the controller is
        /// built instead of as a failure inside an action.
        /// </summary>
        public PlaybookController(IPlaybookService playbookService)
        {
            if (playbookService == null)
            {
                throw new ArgumentNullException("playbookService");
            }
            _playbookService = playbookService;
        }

        /// <summary>
        /// Adds one commitment to the playbook named in the URL; the body is the commitment to add.
        /// </summary>
        [Route("{playbookId:int}/commitments")]
        [HttpPost]
        [ValidateModel]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(CommitmentDTO))]
        public IHttpActionResult AddCommitment(int playbookId, [FromBody] CommitmentDTO commitment)
        {
            // Success is judged afterwards by commitment.Id, so the service is expected to write
            // the new id back onto the same object that was passed in.
            try
            {
                // Call service to add commitment.
                _playbookService.AddCommitment(playbookId, commitment);

                // Test for success.
                if (commitment.Id > 0)
                {
                    // The reply is the posted object itself, now carrying the id the service
                    // assigned.
                    logger.Info("Added new commitment for playbook id = {0}. New commitment id = {1}", playbookId, commitment.Id);
                    return Ok(commitment);
                }
                else
                {
                    // An id of 0 or less after the call counts as failure: the whole commitment is
                    // logged as JSON and the caller gets 500 with no message.
                    logger.Error("Failed to create new commitment for playbook id = {0}. Id returned was invalid. Commitment = {1}", playbookId, JsonConvert.SerializeObject(commitment));
                    return InternalServerError();
                }
            }
            catch (RecordNotFoundException e)
            {
                // The commitment is serialized into the log so the rejected input can be seen
                // later.
                logger.Info(e, "Not found error occurred while adding a new commitment for playbook id = {0}. Commitment = {1}", playbookId, JsonConvert.SerializeObject(commitment));
                return Content(HttpStatusCode.NotFound, e.Message);
            }
            catch (RecordValidationException v)
            {
                logger.Info(v, "Validation error occurred while adding a new commitment for playbook id = {0}. Commitment = {1}", playbookId, JsonConvert.SerializeObject(commitment));
                return Content(HttpStatusCode.BadRequest, v.Message);
            }
            catch (Exception ex)
            {
                // Unlike the handlers above, this one logs only the playbook id and not the
                // commitment.
                logger.Error(ex, "Unhandled exception thrown while adding a new commitment for playbook id = {0}", playbookId);
                return InternalServerError();
            }
        }

        /// <summary>
        /// Always returns 401 for any id and never calls the service.
        /// </summary>
        [FilterUnhandledExceptions]
        public IHttpActionResult Delete(int id)
        {
            return Unauthorized();
        }

        /// <summary>
        /// Both ids must be integers for the route to match; the service gets both so it can tie
        /// the commitment to that playbook.
        /// </summary>
        [Route("{playbookId:int}/commitments/{commitmentId:int}")]
        [HttpDelete]
        [FilterUnhandledExceptions]
        public IHttpActionResult DeleteCommitment(int playbookId, int commitmentId)
        {
            try
            {
                // Call service to delete commitment.
                _playbookService.DeleteCommitment(playbookId, commitmentId);
                logger.Info("Deleted commitment for playbook id {0} and commitment id {1}", playbookId, commitmentId);
                // Success replies 200 with an empty body.
                return Ok();
            }
            catch (RecordNotFoundException e)
            {
                logger.Info(e, "Not found error thrown while deleting the commitent id = {0} from playbook id = {1}", commitmentId, playbookId);
                return Content(HttpStatusCode.NotFound, e.Message);
            }
            catch (RecordValidationException v)
            {
                logger.Info(v, "Validation error thrown while deleting the commitent id = {0} from playbook id = {1}", commitmentId, playbookId);
                return Content(HttpStatusCode.BadRequest, v.Message);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unhandled exception thrown while deleting the commitent id = {0} from playbook id = {1}", commitmentId, playbookId);
                return InternalServerError();
            }
        }

        /// <summary>
        /// Lists every playbook; the log line lists their ids, joined with commas.
        /// </summary>
        [HttpGet]
        [Route]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(IEnumerable<PlaybookDTO>))]
        public IHttpActionResult Get()
        {
            // Only RecordValidationException has its own handler here (400); any other exception,
            // including not-found, falls to the general catch and gives 500.
            try
            {
                // Call service to get all playbooks.
                var playbooks = _playbookService.GetAll();
                logger.Debug("Retrieved list of playbooks: {0}", string.Join(", ", from x in playbooks select x.Id));
                return Ok(playbooks);
            }
            catch (RecordValidationException v)
            {
                logger.Info(v, "Not found error thrown while attempting to get the list of playbooks.");
                return Content(HttpStatusCode.BadRequest, v.Message);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unhandled exception thrown while getting the list of playbooks.");
                return InternalServerError();
            }
        }

        /// <summary>
        /// The route name is referenced by CreatedAtRoute in Post, so renaming it means changing
        /// both places.
        /// </summary>
        [HttpGet]
        [Route("{id:int}", Name = "GetPlaybookById")]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(PlaybookDTO))]
        public IHttpActionResult Get(int id)
        {
            try
            {
                // Call service to get playbook details.
                var playbookDetails = _playbookService.GetById(id);
                logger.Debug("Retrieved playbook details for id = {0}", id);
                return Ok(playbookDetails);
            }
            catch (RecordNotFoundException r)
            {
                logger.Info(r, "Item not found while getting the details for playbookd id = {0}.", id);
                return Content(HttpStatusCode.NotFound, r.Message);
            }
            catch (RecordValidationException v)
            {
                logger.Info(v, "Validation error found while getting the details for playbookd id = {0}.", id);
                return Content(HttpStatusCode.BadRequest, v.Message);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unhandled exception thrown while getting the details for playbookd id = {0}.", id);
                return InternalServerError();
            }
        }

        /// <summary>
        /// The leading tilde skips the controller's prefix, so this action answers at
        /// api/assessments/{id}/playbooks even though it lives here.
        /// </summary>
        [HttpGet]
        [Route("~/api/assessments/{assessmentId:int}/playbooks")]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(IEnumerable<PlaybookDTO>))]
        public IHttpActionResult GetPlaybooksForAssessment(int assessmentId)
        {
            try
            {
                // Call service to get playbook for assessment.
                var playbooks = _playbookService.GetAllForAssessment(assessmentId);
                logger.Debug("Retrieved list of playbooks for assessment id = {0}. Playbooks ids = {1}", assessmentId, string.Join(", ", from x in playbooks select x.Id));
                return Ok(playbooks);
            }
            catch (RecordNotFoundException r)
            {
                logger.Info(r, "Item not found while getting the list of playbooks for assessment id = {0}.", assessmentId);
                return Content(HttpStatusCode.NotFound, r.Message);
            }
            catch (RecordValidationException v)
            {
                logger.Info(v, "Validation erorr found while getting the list of playbooks for assessment id = {0}.", assessmentId); 
                return Content(HttpStatusCode.BadRequest, v.Message);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unhandled exception thrown while getting the list of playbooks for assessment id = {0}.", assessmentId);
                return InternalServerError();
            }
        }

        /// <summary>
        /// Creates a playbook from a team assessment; as a complex type, the parameter is read from
        /// the request body.
        /// </summary>
        [HttpPost]
        [Route]
        [ValidateModel]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(PlaybookDTO))]
        public IHttpActionResult Post(TeamAssessmentDTO teamAssessment)
        {
            try
            {
                // The service builds the playbook and returns it; its Id decides success below.
                var playbook = _playbookService.CreatePlaybookForTeamAssessment(teamAssessment);

                // Test for success.
                if (playbook.Id != 0)
                {
                    logger.Info("Created new playbook wtih id = {0} for team assessment id = {1}", playbook.Id, teamAssessment.TeamAssessmentId);
                    // Replies 201 with the new playbook and a Location header from the
                    // GetPlaybookById route; for example, Id 42 gives a Location ending in
                    // api/playbooks/42.
                    return CreatedAtRoute<PlaybookDTO>("GetPlaybookById", new { id = playbook.Id }, playbook);
                }
                else
                {
                    // A returned Id of 0 is treated as a failed insert and gives 500.
                    logger.Error("Failed to create new playbook for team assessment = {0}. Id returned was invalid.", teamAssessment.TeamAssessmentId);
                    return InternalServerError();
                }
            }
            catch (RecordNotFoundException r)
            {
                logger.Info(r, "Item not found while creating a new playbook for team assessment id = {0}", teamAssessment.TeamAssessmentId);
                return Content(HttpStatusCode.NotFound, r.Message);
            }
            catch (RecordValidationException v)
            {
                logger.Info(v, "Validation error found while creating a new playbook for team assessment id = {0}", teamAssessment.TeamAssessmentId);
                return Content(HttpStatusCode.BadRequest, v.Message);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unhandled exception thrown while creating a new playbook for team assessment id = {0}", teamAssessment.TeamAssessmentId);
                return InternalServerError();
            }
        }

        /// <summary>
        /// The id check runs before the try, so a mismatch never reaches the service.
        /// </summary>
        [HttpPut]
        [Route("{id:int}")]
        [ValidateModel]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(PlaybookDTO))]
        public IHttpActionResult Put(int id, [FromBody] PlaybookDTO playbook)
        {
            // Test for valid id in request.
            if (playbook != null && id != playbook.Id)
            {
                // For example, PUT api/playbooks/5 with a body Id of 7 ends here with 400. A null
                // body skips this check and goes on to the service.
                logger.Info("Validation error found while updating playbook. Url id = {0} mismatched from dto id = {1}", id, playbook.Id);
                return Content(HttpStatusCode.BadRequest, "Data id does not match request id.");
            }

            try
            {
                // The reply echoes the object that was sent, not a fresh read, so it shows only
                // changes the service made to that same object.
                _playbookService.UpdatePlaybook(playbook);
                logger.Info("Updated playbook with id = {0}", id);
                return Ok(playbook);
            }
            catch (RecordNotFoundException r)
            {
                logger.Info(r, "Item not found while updating the playbook with id = {0}.", id);
                return Content(HttpStatusCode.NotFound, r.Message);
            }
            catch (RecordValidationException v)
            {
                logger.Info(v, "Validation error found while updating the playbook with id = {0}.", id);
                return Content(HttpStatusCode.BadRequest, v.Message);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unhandled exception thrown while updating the playbook with id = {0}.", id);
                return InternalServerError();
            }
        }

        [HttpPost]
        [Route("{playbookId:int}/share")]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(PlaybookDTO))]
        public IHttpActionResult SharePlaybook(int playbookId)
        {
            // A not-found or validation exception from either the share call or the re-read below
            // is mapped the same way.
            try
            {
                // Call service to share playbook.
                _playbookService.SharePlaybook(playbookId);

                // Get shared playbook.
                var sharedPlaybookDTO = _playbookService.GetById(playbookId); // Get playbook after share.
                // The re-read comes after sharing so the 200 reply holds the playbook as it now
                // stands, not as it was before the share.
                logger.Info("Shared playbook with id = {0}", playbookId);

                // Return OK wtih shared playbook.
                return Ok(sharedPlaybookDTO);
            }
            catch (RecordNotFoundException r)
            {
                logger.Info(r, "Item not found while adding a shared playbook with id = {0}.", playbookId);
                return Content(HttpStatusCode.NotFound, r.Message);
            }
            catch (RecordValidationException v)
            {
                logger.Info(v, "Validation error found while adding a shared playbook with id = {0}.", playbookId);
                return Content(HttpStatusCode.BadRequest, v.Message);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unhandled exception thrown while adding a shared playbook with id = {0}.", playbookId);
                return InternalServerError();
            }
        }

        /// <summary>
        /// The playbook id comes only from the URL, while the commitment's own id must match the
        /// URL's commitmentId.
        /// </summary>
        [Route("{playbookId:int}/commitments/{commitmentId:int}")]
        [HttpPut]
        [ValidateModel]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(CommitmentDTO))]
        public IHttpActionResult UpdateCommitment(int playbookId, int commitmentId, [FromBody] CommitmentDTO commitment)
        {
            // Test for valid id in request.
            if (commitment != null && commitmentId != commitment.Id)
            {
                // For example, a PUT to 3/commitments/8 with a body Id of 9 is rejected with 400
                // before the service runs; a null body skips the check.
                logger.Info("Validation error found while updating commitment. Url id = {0} mismatched from dto id = {1} for playbook = {2}", commitmentId, commitment.Id, playbookId);
                return Content(HttpStatusCode.BadRequest, "Data id does not match request id.");
            }

            // The service gets the playbook id and the whole commitment, and the reply echoes the
            // commitment as sent.
            try
            {
                // Call service to update commitment.
                _playbookService.UpdateCommitment(playbookId, commitment);
                logger.Info("Updated commitment id = {0} for playbook id = {1}", commitmentId, playbookId);

                // Return OK.
                return Ok(commitment);
            }
            catch (RecordNotFoundException r)
            {
                logger.Info(r, "Item not found while updating commitment with id = {0} for playbook id = {1}", commitmentId, playbookId);
                return Content(HttpStatusCode.NotFound, r.Message);
            }
            catch (RecordValidationException v)
            {
                logger.Info(v, "Validation error found while updating commitment with id = {0} for playbook id = {1}", commitmentId, playbookId);
                return Content(HttpStatusCode.BadRequest, v.Message);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unhandled exception thrown while updating commitment with id = {0} for playbook id = {1}", commitmentId, playbookId);
                return InternalServerError();
            }
        }
    }
}
