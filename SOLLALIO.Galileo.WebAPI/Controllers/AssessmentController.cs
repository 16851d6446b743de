/*
 * Exposes read-only assessment data over HTTP and turns service exceptions into HTTP status codes.
 * Each read action calls the injected IAssessmentService once, logs what it got and returns 200
 * with the result. A RecordNotFoundException becomes 404 and a RecordValidationException becomes
 * 400, each with the exception message as the body; any other exception is logged as an error and
 * becomes 500. The write verbs reply 401 without calling the service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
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
    /// Every action needs an authenticated caller before it runs, and the attribute routes below
    /// are relative to api/assessments.
    /// </summary>
    [Authorize]
    [RoutePrefix("api/assessments")]
    public class AssessmentController : ApiController
    {
        /// <summary>
        /// One logger is shared by all instances of this controller.
        /// </summary>
        protected static Logger logger = LogManager.GetCurrentClassLogger();

        private readonly IAssessmentService _assessmentService;

        /// <summary>
        /// The service is supplied from outside, and the null check makes a missing service fail
        /// when the controller is built rather than later inside an action.
        /// </summary>
        public AssessmentController(IAssessmentService assessmentService)
        {
            if (assessmentService == null)
            {
                throw new ArgumentNullException("assessmentService");
            }
            _assessmentService = assessmentService;
        }

        /// <summary>
        /// Always returns 401 for any id and never calls the service.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [FilterUnhandledExceptions]
        public IHttpActionResult Delete(int id)
        {
            return Unauthorized();
        }

        [Route]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(IEnumerable<AssessmentDTO>))]
        public IHttpActionResult Get()
        {
            // The general catch must stay after the more specific catches in the other actions,
            // because C# rejects a catch clause placed after one for its base type.
            try
            {
                // Call service to get all assessments.
                var assessments = _assessmentService.GetAll();
                // Building the log text enumerates the result; if the service returned null, the
                // query throws and the general catch replies 500.
                logger.Debug("Retrieved list of assessments: {0}", string.Join(", ", from x in assessments select x.Id));
                return Ok(assessments);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unhandled exception thrown while getting the list of assessments.");
                return InternalServerError();
            }

        }

        [ExcludeFromCodeCoverage]
        [Route("{id}")]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(AssessmentDTO))]
        public IHttpActionResult Get(int id)
        {
            try
            {
                // Call service to get assessment details.
                var assessment = _assessmentService.GetById(id);
                logger.Debug("Retrieved assessment details for id = {0}", id);
                return Ok(assessment);
            }
            catch (RecordNotFoundException r)
            {
                // Not-found is logged at Info rather than Error, and the caller gets 404 with the
                // service's message.
                logger.Info(r, "Item not found while getting the details for assessment id = {0}.", id);
                return Content(HttpStatusCode.NotFound, r.Message);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unhandled exception thrown while getting the details for assessment id = {0}.", id);
                return InternalServerError();
            }
        }

        /// <summary>
        /// The :int constraint means a non-numeric assessment segment does not match this route at
        /// all.
        /// </summary>
        [Route("{assessmentId:int}/teamAssessments/{teamAssessmentId}")]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(TeamAssessmentDTO))]
        public IHttpActionResult GetTeamAssessment(int assessmentId, int teamAssessmentId)
        {
            // The record is fetched only by teamAssessmentId, and the URL's assessment id is
            // compared afterwards. For example, a request for 3/teamAssessments/10 where team
            // assessment 10 has AssessmentId 4 is rejected with 400 and the record is not
            // returned.
            try
            {
                // CAll service to get team assessment.
                var teamAssessment = _assessmentService.GetTeamAssessment(teamAssessmentId);

                // validate encompassing assessment id matches the one from request.
                if ( !teamAssessment.AssessmentId.Equals(assessmentId) )
                {
                    // id is not valid.
                    logger.Info("Validation error found while getting team assessment details. Url assessment id = {0} mismatched from team assessment's assessment id = {1}", assessmentId, teamAssessment.AssessmentId);
                    // A mismatch is a validation error, so it returns 400.
                    throw new RecordValidationException("Team assessment does not belong to the assessment provided.");
                }

                logger.Debug("Retrieved team assessment for id = {0}", teamAssessmentId);
                return Ok(teamAssessment);
            }
            catch (RecordNotFoundException r)
            {
                logger.Info(r, "Item not found while getting the team assessment details for id = {0}.", teamAssessmentId);
                return Content(HttpStatusCode.NotFound, r.Message);
            }
            catch (RecordValidationException v)
            {
                // This also catches the mismatch exception thrown inside the try above, so that
                // case gets 400 with its message.
                logger.Info(v, "Validation error found while getting the team assessment details for id = {0}.", teamAssessmentId);
                return Content(HttpStatusCode.BadRequest, v.Message);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unhandled exception thrown while getting the team assessment details for id = {0}.", teamAssessmentId);
                return InternalServerError();
            }
        }

        [Route("{assessmentId:int}/teamAssessments")]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(IEnumerable<TeamAssessmentDTO>))]
        public IHttpActionResult GetTeamAssessments(int assessmentId)
        {
            try
            {
                // The URL id is passed straight to the service, which decides whether an unknown
                // or invalid assessment raises not-found (404) or validation (400).
                var teamAssessments = _assessmentService.GetTeamAssessments(assessmentId);

                logger.Debug("Retrieved team assessments = {0} for assessment id = {1}", string.Join(", ", from x in teamAssessments select x.TeamAssessmentId), assessmentId);
                return Ok(teamAssessments);
            }
            catch (RecordNotFoundException r)
            {
                logger.Info(r, "Item not found while getting team assessment for assessment id = {0}", assessmentId);
                return Content(HttpStatusCode.NotFound, r.Message);
            }
            catch (RecordValidationException v)
            {
                logger.Info(v, "Validation error found while getting team assessment for assessment id = {0}", assessmentId);
                return Content(HttpStatusCode.BadRequest, v.Message);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Unhandled exception thrown while getting team assessment for assessment id = {0}", assessmentId);
                return InternalServerError();
            }
        }

        /// <summary>
        /// Always returns 401 whatever the body holds; the value is never read.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [FilterUnhandledExceptions]
        public IHttpActionResult Post([FromBody] string value)
        {
            return Unauthorized();
        }

        /// <summary>
        /// Always returns 401; neither id nor body is used.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [FilterUnhandledExceptions]
        public IHttpActionResult Put(int id, [FromBody] string value)
        {
            return Unauthorized();
        }
    }
}
