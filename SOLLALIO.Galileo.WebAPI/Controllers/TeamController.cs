using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;
using System.Web.Http.Description;
using SOLLALIO.Galileo.BLL;
using SOLLALIO.Galileo.Model;
using SOLLALIO.Galileo.WebAPI.Filters;
using SOLLALIO.Framework;
using Newtonsoft.Json;

namespace SOLLALIO.Galileo.WebAPI.Controllers
{
    /// <summary>
    /// Controller that handles all team actions and team assessment actions
    /// </summary>
    [Authorize]
    [RoutePrefix("api/teams")]
    public class TeamController : ApiController
    {

        /// <summary>
        /// The logger to use for logging messages
        /// </summary>
        protected static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The assessment service to use
        /// </summary>
        private readonly IAssessmentService _assessmentService;

        /// <summary>
        /// The team service to use
        /// </summary>
        private readonly ITeamService _teamService;

        /// <summary>
        /// Initializes a new instance of the TeamController class setting all the required dependencies
        /// </summary>
        /// <param name="assessmentService">The assessment service for this controller to use for all assessment actions</param>
        /// <param name="teamService">The team service for this controller to use for all team actions</param>
        public TeamController(IAssessmentService assessmentService, ITeamService teamService)
        {
            if (assessmentService == null)
            {
                throw new ArgumentNullException("assessmentService");
            }
            if (teamService == null)
            {
                throw new ArgumentNullException("teamService");
            }

            this._assessmentService = assessmentService;
            this._teamService = teamService;
        }

        /// <summary>
        /// Gets the team with the specified id
        /// </summary>
        /// <param name="id">The id of the team to get</param>
        /// <returns>The team with the specified id</returns>
        [Route("{id:int}", Name = "GetById")]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(TeamDTO))]
        public IHttpActionResult Get([FromUri]int id)
        {
            try
            {
                Model.TeamDTO team = _teamService.GetById(id);
                logger.Debug("Retrieved team details for id = {0}", id);
                return Ok(team);
            }
            catch (RecordNotFoundException e)
            {
                logger.Info(e, "Item not found while getting details for team id = {0}", id);
                return Content(HttpStatusCode.NotFound, e.Message);
            }
            catch (RecordValidationException e)
            {
                logger.Info(e, "Validation error found while getting details for team id = {0}", id);
                return Content(HttpStatusCode.BadRequest, e.Message);
            }
            catch (Exception e)
            {
                logger.Error(e, "Unhandled exception thrown while getting details for team id = {0}", id);
                return InternalServerError();
            }

        }

        /// <summary>
        /// Gets the team assessment for  a team and assessment with the specified ids
        /// </summary>
        /// <param name="teamId">The id of the team to get the assessment for</param>
        /// <param name="assessmentId">The id of the assessment to get the team assessment for</param>
        /// <returns>The team assessment matching the team and assessment ids specified</returns>
        [HttpGet]
        [Route("{teamId:int}/assessments/{assessmentId:int}")]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(TeamAssessmentDTO))]
        public IHttpActionResult GetAssessmentDetails(int teamId, int assessmentId)
        {
            try
            {
                Model.TeamAssessmentDTO assessmentTeam = _assessmentService.GetTeamAssessment(teamId, assessmentId);
                logger.Debug("Retrieved team assessment details for assessment id = {0} and team id = {1}. Team Assessment: {2}", assessmentId, teamId, JsonConvert.SerializeObject(assessmentTeam));
                return Ok(assessmentTeam);
            }
            catch (RecordNotFoundException e)
            {
                logger.Info(e, "Item not found while getting team assessment details for  assessment id = {0} and team id = {1}", assessmentId, teamId);
                return Content(HttpStatusCode.NotFound, e.Message);
            }
            catch (RecordValidationException e)
            {
                logger.Info(e, "Validation error found while getting team assessment details for  assessment id = {0} and team id = {1}", assessmentId, teamId);
                return Content(HttpStatusCode.BadRequest, e.Message);
            }
            catch (Exception e)
            {
                logger.Error(e, "Unhandled exception thrown while getting team assessment details for  assessment id = {0} and team id = {1}", assessmentId, teamId);
                return InternalServerError();
            }
        }

        /// <summary>
        /// Gets all assessments for the selected team
        /// </summary>
        /// <param name="teamId">The id of the team to get the assessment for</param>
        /// <returns>List of assessments</returns>
        [HttpGet]
        [Route("{teamId:int}/assessments")]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(IEnumerable<AssessmentDTO>))]
        public IHttpActionResult GetAssessments(int teamId)
        {
            try
            {
                IEnumerable<AssessmentDTO> assessments = _assessmentService.GetAssessmentsForTeam(teamId);
                logger.Debug("Retrieved assessments for team id = {0}. Assessments = {1}", teamId, String.Join(", ", assessments.Select(x => x.Id)));
                return Ok(assessments);
            }
            catch (RecordNotFoundException e)
            {
                logger.Info(e, "Item not found while getting assessments for team id = {0}.", teamId);
                return Content(HttpStatusCode.NotFound, e.Message);
            }
            catch (RecordValidationException e)
            {
                logger.Info(e, "Validation error found while getting assessments for team id = {0}.", teamId);
                return Content(HttpStatusCode.BadRequest, e.Message);
            }
            catch (Exception e)
            {
                logger.Error(e, "Unhandled exception thrown while getting assessments for team id = {0}.", teamId);
                return InternalServerError();
            }
        }

        /// <summary>
        /// Searches for teams by name
        /// </summary>
        /// <param name="name">The search criteria to use for the team name</param>
        /// <returns>An enumerable collection of the teams matching the search criteria</returns>
        [Route("search")]
        [FilterUnhandledExceptions]
        [ValidateModel]
        [ResponseType(typeof(IEnumerable<TeamDTO>))]
        public IHttpActionResult GetByName([FromUri]string name)
        {
            try
            {
                IEnumerable<TeamDTO> teams = _teamService.SearchByName(name);
                logger.Debug("Search results for team name '{0}': {1}", name, String.Join(", ", teams.Select(x => x.Id)));
                return Ok(teams);
            }
            catch (Exception e)
            {
                logger.Error(e, "Unhandled exception thrown while searching for teams using search criteria = {0}", name);

                return InternalServerError();
            }
        }

        /// <summary>
        /// Creates a new team
        /// </summary>
        /// <param name="team">The team object to create</param>
        /// <returns>Return a 201 response including a link to the newly created team if successful</returns>
        [HttpPost]
        [ValidateModel]
        [FilterUnhandledExceptions]
        [Route]
        [ResponseType(typeof(Model.TeamDTO))]
        public IHttpActionResult Post([FromBody]Model.TeamDTO team)
        {
            try
            {
                _teamService.CreateTeam(team);
                if (team.Id != 0)
                {
                    logger.Info("Created new team with id = {0}", team.Id);
                    return CreatedAtRoute("GetById", new { id = team.Id }, team);
                }
                else
                {
                    logger.Error("Failed to create new team. Id returned is invalid. Team = {0}", JsonConvert.SerializeObject(team));
                    return InternalServerError();
                }
            }
            catch (RecordValidationException e)
            {
                logger.Info(e, "Validation error found while creating new team. Team = {0}", JsonConvert.SerializeObject(team));

                return Content(HttpStatusCode.BadRequest, e.Message);
            }
            catch (Exception e)
            {
                logger.Error(e, "Unhandled exception thrown while creating a new team. Team = {0}", JsonConvert.SerializeObject(team));
                return InternalServerError();
            }
        }

        /// <summary>
        /// Updates a team using the contents of the request body
        /// </summary>
        /// <param name="id">The id of the team to update</param>
        /// <param name="team">The team model containing the updated values</param>
        /// <returns>Status code 200 containing the updated team if successful, otherwise returns an appropriate error status code</returns>
        [Route("{id}")]
        [HttpPut]
        [ValidateModel]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(TeamDTO))]
        public IHttpActionResult Put(int id, [FromBody]Model.TeamDTO team)
        {
            try
            {
                team.Id = id;
                _teamService.UpdateTeam(team);
                logger.Info("Updated team with id = {0}", id);
                return Ok(team);
            }
            catch (RecordNotFoundException e)
            {
                logger.Info("Item not found while updating team id = {0}. Team = {1}", id, JsonConvert.SerializeObject(team));

                return Content(HttpStatusCode.NotFound, e.Message);
            }
            catch (RecordValidationException e)
            {
                logger.Info("Validation error found while updating team id = {0}. Team = {1}", id, JsonConvert.SerializeObject(team));

                return Content(HttpStatusCode.BadRequest, e.Message);
            }
            catch (Exception)
            {
                logger.Error("Unhandled exception thrown while updating team id = {0}. Team = {1}", id, JsonConvert.SerializeObject(team));
                return InternalServerError();
            }
        }

        /// <summary>
        /// Saves a team assessment for the specified team and assessment
        /// </summary>
        /// <param name="teamId">The id of the team the team assessment is for</param>
        /// <param name="assessmentId">The id of the assessment the team assessment is for</param>
        /// <param name="teamAssessment">The team assessment model to save</param>
        /// <returns>Status code 200 if save was successful, otherwise returns an appropriate error status code</returns>
        [HttpPost]
        [Route("{teamId}/assessments/{assessmentId}/save")]
        [ValidateModel]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(TeamAssessmentDTO))]
        public IHttpActionResult SaveAssessment(int teamId, int assessmentId, [FromBody]Model.TeamAssessmentDTO teamAssessment)
        {
            try
            {
                _assessmentService.UpdateTeamAssessment(teamAssessment, false);

                logger.Info("Updated team assessment with id = {0}", teamAssessment.TeamAssessmentId);
                return Ok(teamAssessment);
            }
            catch (RecordNotFoundException e)
            {
                logger.Info(e, "Item not found while updating team assessment with id = {0}", teamAssessment.TeamAssessmentId);

                return Content(HttpStatusCode.NotFound, e.Message);
            }
            catch (RecordValidationException e)
            {
                logger.Info(e, "Validation error found while updating team assessment with id = {0}", teamAssessment.TeamAssessmentId);

                return Content(HttpStatusCode.BadRequest, e.Message);
            }
            catch (Exception e)
            {
                logger.Error(e, "Unhandled exception thrown while updating team assessment with id = {0}", teamAssessment.TeamAssessmentId);

                return InternalServerError();
            }
        }

        /// <summary>
        /// Shares the team assessment for the specified team and assessment
        /// </summary>
        /// <param name="teamId">The id of the team the team assessment is for</param>
        /// <param name="assessmentId">The id of the assessment the team assessment is for</param>
        /// <returns>Status code 200 if successful, otherwise returns an appropriate error status code</returns>
        [HttpPost]
        [Route("{teamId:int}/assessments/{assessmentId:int}/share")]
        [ValidateModel]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(TeamAssessmentDTO))]
        public IHttpActionResult ShareAssessment(int teamId, int assessmentId)
        {
            try
            {
                _assessmentService.ShareTeamAssessment(assessmentId, teamId);
                TeamAssessmentDTO teamAssessment = _assessmentService.GetTeamAssessment(teamId, assessmentId);
                logger.Info("Shared team assessment with id = {0}", teamAssessment.TeamAssessmentId);
                return Ok(teamAssessment);
            }
            catch (RecordNotFoundException e)
            {
                logger.Info(e, "Item not found while sharing team assessment with assessment id = {0} and team id = {1}", assessmentId, teamId);

                return Content(HttpStatusCode.NotFound, e.Message);
            }
            catch (RecordValidationException e)
            {
                logger.Info(e, "Validation error found while sharing team assessment with assessment id = {0} and team id = {1}", assessmentId, teamId);
                return Content(HttpStatusCode.BadRequest, e.Message);
            }
            catch (Exception e)
            {
                logger.Info(e, "Unhandled exception thrown while sharing team assessment with assessment id = {0} and team id = {1}", assessmentId, teamId);
                return InternalServerError();
            }
        }

        /// <summary>
        /// Starts an team assessment for the specified assessment and team
        /// </summary>
        /// <param name="teamId">The id of the team to start the team assessment for</param>
        /// <param name="assessmentId">The id of the assessment to start the team assessment for</param>
        /// <returns>status code 200 if start was successful, otherwise returns an appropriate error status code</returns>
        [HttpPost]
        [Route("{teamId:int}/assessments/{assessmentId:int}/start")]
        [FilterUnhandledExceptions]
        [ResponseType(typeof(TeamAssessmentDTO))]
        public IHttpActionResult StartAssessment(int teamId, int assessmentId)
        {
            try
            {
                logger.Debug("Starting team assessment for assessment id = {0} and team id = {1}", assessmentId, teamId);
                TeamAssessmentDTO teamAssessment = _assessmentService.TakeTeamAssessment(assessmentId, teamId);
                
                logger.Info("Starting team assessment with id = {0}", teamAssessment.TeamAssessmentId);

                return Ok(teamAssessment);
            }
            catch (RecordNotFoundException e)
            {
                logger.Info(e, "Item not found while starting the team assessment with assessment id = {0} and team id = {1}", assessmentId, teamId);

                return Content(HttpStatusCode.NotFound, e.Message);
            }
            catch (RecordValidationException e)
            {
                logger.Info(e, "Validation error found while starting the team assessment with assessment id = {0} and team id = {1}", assessmentId, teamId);

                return Content(HttpStatusCode.BadRequest, e.Message);
            }
            catch (Exception e)
            {
                logger.Error(e, "Unhandled exception thrown while starting the team assessment with assessment id = {0} and team id = {1}", assessmentId, teamId);
                return InternalServerError();
            }
        }

        /// <summary>
        /// Submits the specified team assessment model
        /// </summary>
        /// <param name="teamId">The id of the team the team assessment is for</param>
        /// <param name="assessmentId">The id of the assessment the team assessment is for</param>
        /// <param name="teamAssessment">The team assessment model to submit</param>
        /// <returns>Status code 200 if submit was successful, otherwise returns an appropriate error status code</returns>
        [HttpPost]
        [ValidateModel]
        [FilterUnhandledExceptions]
        [Route("{teamId:int}/assessments/{assessmentId:int}/submit")]
        public IHttpActionResult SubmitAssessment(int teamId, int assessmentId, [FromBody]Model.TeamAssessmentDTO teamAssessment)
        {
            try
            {
                _assessmentService.UpdateTeamAssessment(teamAssessment, true);

                logger.Info("Submitted team assessment with id = {0}.", teamAssessment.TeamAssessmentId);
                return Ok();
            }
            catch (RecordNotFoundException e)
            {
                logger.Info(e, "Item not found while submitting team assessment with id = {0}.", teamAssessment.TeamAssessmentId);

                return Content(HttpStatusCode.NotFound, e.Message);
            }
            catch (RecordValidationException e)
            {
                logger.Info(e, "Validation error found while submitting team assessment with id = {0}.", teamAssessment.TeamAssessmentId);

                return Content(HttpStatusCode.BadRequest, e.Message);
            }
            catch (Exception e)
            {
                logger.Info(e, "Unhandled exception thrown while submitting team assessment with id = {0}.", teamAssessment.TeamAssessmentId);
                return InternalServerError();
            }
        }
    }
}
