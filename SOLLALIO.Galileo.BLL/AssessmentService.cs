/*
 * Serves assessments and team assessment attempts to callers and controls who may read or change
 * them. Reads check that the record exists and is enabled, then allow the current user only if
 * they belong to the team or hold a permission to view all assessments. TakeTeamAssessment resumes
 * the current user's open attempt or creates a new one with one empty response per question.
 * UpdateTeamAssessment lets only the attempt's owner apply a DTO; on submit it requires every
 * answer, carries the previous attempt's playbook over as a copy, and scores the result. Scores
 * are weighted points earned divided by the most points possible, rounded to two decimals.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using SOLLALIO.Framework;
using SOLLALIO.Framework.Logging;
using SOLLALIO.Galileo.BLL.Mappers;
using SOLLALIO.Galileo.BLL.Security;
using SOLLALIO.Galileo.Data.Repositories;
using SOLLALIO.Galileo.Entity;
using SOLLALIO.Galileo.Entity.Security;
using SOLLALIO.Galileo.Model;

namespace SOLLALIO.Galileo.BLL
{
    /// <summary>
    /// Team Assessment Service.
    /// </summary>
    public class AssessmentService : IAssessmentService
    {
        #region Fields
        /// <summary>
        /// Shared by all instances; it writes Debug entries with JSON snapshots when attempts are
        /// created, resumed, updated or submitted.
        /// </summary>
        protected static Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IReadOnlyRepository<Assessment> _assessmentRepository;
        private readonly IPlaybookRepository _playbookRepository;
        private readonly IReadOnlyRepository<Question> _questionRepository;
        private readonly ISharingService _sharingService;
        private readonly ITeamAssessmentRepository _teamAssessmentRepository;
        private readonly IReadOnlyRepository<Team> _teamRepository;
        private readonly IUserService _userService;
        #endregion

        #region Constructors
        /// <summary>
        /// Every dependency is required, so a missing registration fails here with
        /// ArgumentNullException naming the parameter rather than later on first use.
        /// </summary>
        public AssessmentService(ITeamAssessmentRepository teamAssessmentRepository,
                                  IReadOnlyRepository<Assessment> assessmentRepository,
                                  IReadOnlyRepository<Team> teamRepository,
                                  IReadOnlyRepository<Question> questionRepository,
                                  ISharingService sharingService,
                                  IUserService userService,
                                  IPlaybookRepository playbookRepository)
        {
            if (teamAssessmentRepository == null)
                throw new ArgumentNullException("teamAssessmentRepository");

            if (assessmentRepository == null)
                throw new ArgumentNullException("assessmentRepository");

            if (teamRepository == null)
                throw new ArgumentNullException("teamRepository");

            if (questionRepository == null)
                throw new ArgumentNullException("questionRepository");

            if (sharingService == null)
                throw new ArgumentNullException("sharingService");

            if (userService == null)
                throw new ArgumentNullException("userService");

            if (playbookRepository == null)
                throw new ArgumentNullException("playbookRepository");

            _teamAssessmentRepository = teamAssessmentRepository;
            _assessmentRepository = assessmentRepository;
            _teamRepository = teamRepository;
            _questionRepository = questionRepository;
            _sharingService = sharingService;
            _userService = userService;
            _playbookRepository = playbookRepository;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Ignores IsEnabled, so a disabled assessment still counts as existing.
        /// </summary>
        public bool AssessmentExists(int id)
        {
            return _assessmentRepository.GetExists(x => x.Id.Equals(id));
        }

        /// <summary>
        /// Unlike AssessmentExists, an unknown id throws RecordNotFoundException instead of
        /// returning false.
        /// </summary>
        public bool AssessmentIsEnabled(int id)
        {
            var assessment = _assessmentRepository.GetById(id);

            if (assessment == null)
                throw new RecordNotFoundException("Assessment does not exist");

            return assessment.IsEnabled;
        }

        public IEnumerable<AssessmentDTO> GetAll()
        {
            // Only enabled assessments are returned; the Select is deferred, so mapping runs when
            // the caller enumerates.
            var assessments = _assessmentRepository.Get(filter: x => x.IsEnabled)
                                                   .Select(a => AssessmentMapper.Convert(a));
            return assessments;
        }

        /// <summary>
        /// Returns an empty list unless the attempt is completed; Responses must come with
        /// Question.Category loaded.
        /// </summary>
        public List<CategoryResultsDTO> GetAssessmentCategoryResults(TeamAssessment teamAssessment)
        {
            return GradeAssessmentCategories(teamAssessment);
        }

        public IEnumerable<AssessmentDTO> GetAssessmentsForTeam(int teamId)
        {
            // Checking the team first makes an unknown team throw, while a known team with no
            // assessments yields an empty sequence.
            if (!_teamRepository.GetExists(x => x.Id.Equals(teamId)))
                throw new RecordNotFoundException("Team does not exist.");

            return _teamAssessmentRepository.GetAllAssessmentsForTeam(teamId)
                                            .Select(a => AssessmentMapper.Convert(a));
        }

        /// <summary>
        /// A missing record and a disabled one raise different exception types, so callers can tell
        /// them apart.
        /// </summary>
        public AssessmentDTO GetById(int id)
        {
            var assessment = _assessmentRepository.GetById(id);

            if (assessment == null)
                throw new RecordNotFoundException("Assessment does not exist.");

            if (!assessment.IsEnabled)
                throw new RecordValidationException("Assessment is not enabled.");

            return AssessmentMapper.Convert(assessment);
        }

        public TeamAssessmentDTO GetTeamAssessment(int teamId, int assessmentId)
        {
            // When a team has several attempts at the same assessment, the most recently updated
            // one is returned. The included paths feed the mapper, the team membership check and
            // category grading.
            var teamAssessment = _teamAssessmentRepository.GetFirst(x => x.TeamId.Equals(teamId) && x.AssessmentId.Equals(assessmentId),
                                                                    orderBy: x => x.OrderByDescending(o => o.LastUpdated),
                                                                    includeProperties: "Assessment, Responses.Question.Answers, Responses.Question.Category, Owner, Team.Users, Playbook");

            if (teamAssessment == null)
                throw new RecordNotFoundException("Team Assessment does not exist.");

            if (!teamAssessment.Assessment.IsEnabled)
                throw new RecordValidationException("Assessment is disabled");

            // Access rule: members of the team, or users with the view-all permission; anyone else
            // gets RecordValidationException rather than a not-found error.
            var currentUserId = _userService.GetCurrentUser().Id;
            if (!teamAssessment.Team.Users.Select(x => x.Id).Contains(currentUserId) && !UserHasPermissionToViewAllAssessments())
                throw new RecordValidationException("You do not have permission to view the details of this assessment.");

            var result = TeamAssessmentMapper.Convert(teamAssessment);
            result.IsCompletedByMe = IsCurrentUserAssessmentOwner(teamAssessment);
            // CategoryResults stays empty while the attempt is incomplete.
            result.CategoryResults = GradeAssessmentCategories(teamAssessment);

            return result;
        }

        /// <summary>
        /// Same checks and result as the team/assessment overload, but the attempt is picked
        /// directly by its own id.
        /// </summary>
        public TeamAssessmentDTO GetTeamAssessment(int teamAssessmentId)
        {
            var teamAssessment = _teamAssessmentRepository.GetOne(x => x.Id.Equals(teamAssessmentId),
                                                                    includeProperties: "Assessment, Responses.Question.Answers, Responses.Question.Category, Owner, Team.Users, Playbook");

            if (teamAssessment == null)
                throw new RecordNotFoundException("Team Assessment does not exist.");

            if (!teamAssessment.Assessment.IsEnabled)
                throw new RecordValidationException("Assessment is disabled");

            var currentUserId = _userService.GetCurrentUser().Id;
            if (!teamAssessment.Team.Users.Select(x => x.Id).Contains(currentUserId) && !UserHasPermissionToViewAllAssessments())
                throw new RecordValidationException("You do not have permission to view the details of this assessment.");

            var result = TeamAssessmentMapper.Convert(teamAssessment);
            result.IsCompletedByMe = IsCurrentUserAssessmentOwner(teamAssessment);
            result.CategoryResults = GradeAssessmentCategories(teamAssessment);


            return result;
        }

        public IEnumerable<TeamAssessmentDTO> GetTeamAssessments(int assessmentId)
        {
            // Two lookups so a missing assessment and a disabled one raise different exceptions.
            if (!AssessmentExists(assessmentId))
                throw new RecordNotFoundException("Assessment does not exist.");

            if (!_assessmentRepository.GetExists(x => x.Id.Equals(assessmentId) && x.IsEnabled))
                throw new RecordValidationException("Assessment is disabled");

            var currentUserId = _userService.GetCurrentUser().Id;
            Expression<Func<TeamAssessment, bool>> filter;
            // Users with the view-all permission see completed attempts of every team plus all
            // attempts of their own teams; others see only their own teams' attempts, finished or
            // not.
            if (UserHasPermissionToViewAllAssessments())
            {
                filter = (x => x.AssessmentId.Equals(assessmentId) && (x.Completed != null || x.Team.Users.Select(u => u.Id).Contains(currentUserId)));
            }
            else
            {
                filter = (x => x.AssessmentId.Equals(assessmentId) && x.Team.Users.Select(u => u.Id).Contains(currentUserId));
            }

            // In-progress attempts sort first because a null Completed is mapped to
            // DateTime.MaxValue; completed ones follow newest first, and LastUpdated breaks ties.
            // Example: an open attempt, one completed Monday and one Tuesday come out as open,
            // Tuesday, Monday.
            var tas = _teamAssessmentRepository.Get(filter: filter,
                                                    orderBy: x => x.OrderByDescending(t => t.Completed == null ? DateTime.MaxValue : t.Completed).ThenByDescending(t => t.LastUpdated),
                                                    includeProperties: "Assessment,Team,Owner,Playbook")
                                               .Select(x =>
                                               {
                                                   var dto = TeamAssessmentMapper.Convert(x);
                                                   dto.IsCompletedByMe = IsCurrentUserAssessmentOwner(x);
                                                   return dto;
                                               });

            return tas;
        }

        public void ShareTeamAssessment(int assessmentId, int teamId)
        {
            // Passes straight through to the sharing service.
            _sharingService.ShareTeamAssessment(assessmentId, teamId);
        }

        /// <summary>
        /// No attempt for this team and assessment starts one; an open attempt owned by the current
        /// user is resumed; otherwise a new attempt is started for the current user, even when a
        /// teammate has one open.
        /// </summary>
        public TeamAssessmentDTO TakeTeamAssessment(int assessmentId, int teamId)
        {
            TeamAssessmentDTO result = null;
            // Matches attempts of any owner and any completion state.
            if (_teamAssessmentRepository.GetExists(x => x.AssessmentId.Equals(assessmentId) && x.TeamId.Equals(teamId)))
            {
                var teamAssessment = GetInProgressTeamAssessmentForUser(assessmentId, teamId);
                if (teamAssessment != null)
                {
                    result = ResumeTeamAssessment(teamAssessment);
                }
                else
                {
                    result = RetakeTeamAssessment(assessmentId, teamId);
                }

            }
            else
            {
                result = StartTeamAssessment(assessmentId, teamId);
            }

            return result;
        }

        public bool TeamAssessmentExists(int assessmentId, int teamId)
        {
            // Counts both completed and in-progress attempts.
            return _teamAssessmentRepository.GetExists(x => x.TeamId.Equals(teamId) && x.AssessmentId.Equals(assessmentId));
        }

        public void UpdateTeamAssessment(TeamAssessmentDTO dto, bool submit = false)
        {
            var teamAssessment = _teamAssessmentRepository.GetOne(x => x.Id.Equals(dto.TeamAssessmentId), includeProperties: "Responses,Assessment");
            // Snapshots of the stored entity and incoming DTO are taken before any change so the
            // final Debug entry can show before and after.
            var originalEntity = SOLLALIO.Framework.Logging.JsonSerializer.SerializeObject(teamAssessment);
            var originalDTO = Newtonsoft.Json.JsonConvert.SerializeObject(dto);

            if (teamAssessment == null)
                throw new RecordNotFoundException("Team assessment does not exist.");

            if (!teamAssessment.Assessment.IsEnabled)
                throw new RecordValidationException("Assessment is disabled");

            var currentUser = _userService.GetCurrentUser();
            // Only the owner may change an attempt; other team members are refused too.
            if (!teamAssessment.OwnerId.Equals(currentUser.Id))
                throw new RecordValidationException("Only the user that started the assessment can make updates.");

            // Applies the incoming DTO onto the loaded entity; the reverse Convert near the end
            // copies the saved state back into the same DTO.
            TeamAssessmentMapper.Convert(dto, teamAssessment);

            // One timestamp is reused for LastUpdated, newly answered responses and Completed, so
            // they match exactly.
            var currentDateTime = DateTime.UtcNow;
            teamAssessment.LastUpdated = currentDateTime;

            // All is used only for its side effect; the lambda returns true so every matching
            // response is visited. Only responses with an answer and no Answered time are stamped,
            // so the first answer time survives later saves.
            teamAssessment.Responses.Where(r => r.AnswerId > 0 && !r.Answered.HasValue)
                                    .All(r =>
                                    {
                                        r.Answered = currentDateTime;
                                        return true;
                                    });

            if (submit)
            {
                // Throwing here happens before Update and Save, so none of this call's changes are
                // persisted.
                if (teamAssessment.Responses.Any(x => !x.AnswerId.HasValue))
                    throw new RecordValidationException("All questions must be answered in order to submit the assessment.");

                // If there is another TeamAssessment for this team with the same assessment we will
                // archive the playbook for that assessment
                var prevTeamAssessment = _teamAssessmentRepository.GetFirst(x => x.AssessmentId.Equals(teamAssessment.AssessmentId) && x.TeamId.Equals(teamAssessment.TeamId) && !x.Id.Equals(teamAssessment.Id),
                                                    orderBy: x => x.OrderByDescending(t => t.Started),
                                                    includeProperties: "Playbook.Commitments");
                // The previous attempt's playbook is archived and a copy of its commitments is
                // created for this attempt; if it had no playbook, nothing carries over.
                if (prevTeamAssessment != null && prevTeamAssessment.Playbook != null)
                {
                    prevTeamAssessment.Playbook.IsArchived = true;
                    _playbookRepository.Update(prevTeamAssessment.Playbook);

                    var playbook = DeepClonePlaybook(prevTeamAssessment.Playbook);
                    playbook.TeamAssessment = teamAssessment;
                    _playbookRepository.Create(playbook);

                    teamAssessment.PlaybookId = playbook.Id;
                }

                teamAssessment.Completed = currentDateTime;
                // Overall score across all responses; category scores are computed separately on
                // read.
                teamAssessment.Score = GradeResponses(teamAssessment.Responses);
            }

            // Save runs once after all changes, including those made on the submit path.
            _teamAssessmentRepository.Update(teamAssessment);
            _teamAssessmentRepository.Save();

            // The method returns nothing, so the caller's DTO receives the saved values such as
            // Completed and Score.
            TeamAssessmentMapper.Convert(teamAssessment, dto);
            dto.IsCompletedByMe = IsCurrentUserAssessmentOwner(teamAssessment);
            logger.Debug("{0} team assessment. {{ \"New Entity\": {1} \"New DTO\": {2} \"Original Entity\":{3} \"Original DTO\": {4} }}", submit ? "Submitted" : "Updated", SOLLALIO.Framework.Logging.JsonSerializer.SerializeObject(teamAssessment), Newtonsoft.Json.JsonConvert.SerializeObject(dto), originalEntity, originalDTO);
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Copies creator, owner and each commitment's fields into new objects; ids and links are
        /// not copied, so the copy becomes a new record. Commitments must be loaded, which the
        /// submit path does by including Playbook.Commitments.
        /// </summary>
        private Playbook DeepClonePlaybook(Playbook playbook)
        {
            var clonedPlaybook = new Playbook()
            {
                CreatorId = playbook.CreatorId,
                OwnerId = playbook.OwnerId,
                Commitments = playbook.Commitments.Select(c => new Commitment { CategoryId = c.CategoryId, Created = c.Created, Description = c.Description, DueDate = c.DueDate, Name = c.Name, QuestionId = c.QuestionId, Status = c.Status }).ToList(),
                TeamAssessment = null,
            };
            return clonedPlaybook;
        }

        /// <summary>
        /// Loads questions with their answers and categories; StartTeamAssessment has already
        /// confirmed the assessment exists before calling this.
        /// </summary>
        private IEnumerable<Question> GetAssessmentQuestions(int assessmentId)
        {
            var assessment = _assessmentRepository.GetOne(a => a.Id.Equals(assessmentId), includeProperties: "Questions.Answers,Questions.Category");

            return assessment.Questions;
        }

        /// <summary>
        /// Returns null when the current user has no incomplete attempt for this team and
        /// assessment.
        /// </summary>
        private TeamAssessment GetInProgressTeamAssessmentForUser(int assessmentId, int teamId)
        {
            var currentUser = _userService.GetCurrentUser();

            var teamAssessment = _teamAssessmentRepository.GetOne(x => x.AssessmentId.Equals(assessmentId) && x.TeamId.Equals(teamId) && x.Completed == null && x.OwnerId == currentUser.Id,
                                                                    includeProperties: "Assessment, Responses.Question.Answers, Responses.Question.Category");

            return teamAssessment;
        }

        /// <summary>
        /// Groups by category name, so two categories sharing a name merge and the reported Id
        /// comes from the group's first response. Every response needs Question and Category
        /// loaded.
        /// </summary>
        private List<CategoryResultsDTO> GradeAssessmentCategories(TeamAssessment teamAssessment)
        {
            var results = new List<CategoryResultsDTO>();
            if (teamAssessment.Completed.HasValue)
            {
                teamAssessment.Responses.GroupBy(x => x.Question.Category.Name)
                                        .ToList()
                                        .ForEach(x => results.Add(new CategoryResultsDTO()
                                        {
                                            CategoryName = x.FirstOrDefault().Question.Category.Name,
                                            CategoryId = x.FirstOrDefault().Question.Category.Id,
                                            Score = GradeResponses(x.ToList())
                                        }));
            }

            return results;
        }

        /// <summary>
        /// Score is the sum of answer weight times question weight over the sum of the top answer
        /// weight times question weight. Example: question weight 2 with answers weighted 0 to 4,
        /// answered 3, earns 6 of 8; a second question answered Not Applicable adds nothing, so the
        /// result is 0.75.
        /// </summary>
        private double GradeResponses(IEnumerable<TeamAssessmentResponse> responses)
        {
            double pointsEarned = 0;
            double maxPoints = 0;
            // All serves as a loop; the lambda returns true so every response is processed unless
            // one throws.
            responses.All(r =>
            {
                var question = r.Question;
                if (question == null)
                {
                    // Falls back to a database load when the Question navigation was not included,
                    // as with the Responses-only load in UpdateTeamAssessment.
                    question = _questionRepository.GetOne(x => x.Id == r.QuestionId, includeProperties: "Answers");
                }

                // This may produce a null instead of a valid answer. When the JS tests the
                // model for validity, it will be considered a valid instance of TeamAssessmentDTO,
                // but with a null value for AnswerId. This will happen if the UI allows a question
                // to be skipped.
                var answer = question.Answers.FirstOrDefault(x => x.Id.Equals(r.AnswerId));

                // A null AnswerId also ends here since no answer matches it, so unanswered
                // responses make grading fail.
                if (answer == null)
                    throw new RecordValidationException(@"The answer id provided is not one of the available answers for question id " + r.QuestionId);

                var answerValue = answer.Weight;

                // NOT APPLICABLE IS NOT IDEAL
                var questionWeight = answer.Text.Equals("Not Applicable") ? 0 : question.Weight;

                // The maximum counts every answer of the question, so a full score requires the
                // heaviest answer on each weighted question.
                var mostPoints = question.Answers.Max(a => a.Weight);

                pointsEarned += (answerValue * questionWeight);
                maxPoints += (mostPoints * questionWeight);
                return true;
            });

            // Nothing to score when every response is Not Applicable or weightless.
            return maxPoints == 0 ? 0 : Math.Round((pointsEarned / maxPoints), 2);
        }

        /// <summary>
        /// Determine if the current user is the owner of the team assessment.
        /// </summary>
        /// <param name="teamAssessment"></param>
        /// <returns></returns>
        private bool IsCurrentUserAssessmentOwner(TeamAssessment teamAssessment)
        {
            var currentUserId = _userService.GetCurrentUser().Id;
            // Uses the loaded Owner when present and falls back to OwnerId, which is all
            // StartTeamAssessment sets on a new attempt.
            var result = teamAssessment.Owner == null
                            ? teamAssessment.OwnerId == currentUserId
                            : teamAssessment.Owner.Id == currentUserId;
            return result;
        }

        /// <summary>
        /// Nothing is saved here; the existing attempt is only re-checked and mapped.
        /// </summary>
        private TeamAssessmentDTO ResumeTeamAssessment(TeamAssessment teamAssessment)
        {
            if (!teamAssessment.Assessment.IsEnabled)
                throw new RecordValidationException("Assessment is disabled.");

            var result = TeamAssessmentMapper.Convert(teamAssessment);
            result.IsCompletedByMe = IsCurrentUserAssessmentOwner(teamAssessment);

            logger.Debug("Resuming team assessment. {{ \"Entity\": {0} \"Dto\": {1} }}", SOLLALIO.Framework.Logging.JsonSerializer.SerializeObject(teamAssessment), Newtonsoft.Json.JsonConvert.SerializeObject(result));

            return result;
        }

        private TeamAssessmentDTO RetakeTeamAssessment(int assessmentId, int teamId)
        {
            // Earlier attempts are left as they are; the new attempt is added alongside them.
            logger.Debug("Retaking team assessment with assessment id = {0}, team id = {1}", assessmentId, teamId);

            // NOTE:  For now this does the same as StartTeamAssessment,
            // there is currently no logic in the UI to start a new
            // attempt with previous attempts in the db

            return StartTeamAssessment(assessmentId, teamId);
        }

        private TeamAssessmentDTO StartTeamAssessment(int assessmentId, int teamId)
        {
            // Team is loaded with Users so the membership check below sees the current members.
            var teamAssessment = new TeamAssessment()
            {
                Assessment = _assessmentRepository.GetById(assessmentId),
                Team = _teamRepository.GetOne(x => x.Id == teamId, includeProperties: "Users")
            };

            if (teamAssessment.Assessment == null)
                throw new RecordNotFoundException("Assessment does not exist.");

            if (!teamAssessment.Assessment.IsEnabled)
                throw new RecordValidationException("Assessment is disabled.");

            if (teamAssessment.Team == null)
                throw new RecordNotFoundException("Team does not exist.");

            var questions = GetAssessmentQuestions(assessmentId);
            // An assessment without questions is rejected, so a started attempt has at least one
            // response.
            if (questions == null || !questions.Any())
            {
                throw new RecordValidationException("No questions found for assessment.");
            }

            // One response per question with no answer set, which later submission requires to be
            // filled.
            teamAssessment.Responses = questions.Select(
                q => new TeamAssessmentResponse()
                {
                    TeamAssessment = teamAssessment,
                    Question = q
                }
            ).ToList();

            var owner = _userService.GetCurrentUser();
            // An id of 0 is treated the same as having no current user.
            if ((owner == null) || (owner.Id == 0))
            {
                throw new RecordValidationException("Unable to determine assessment owner.");
            }

            // set this TA's owner
            teamAssessment.OwnerId = owner.Id;

            // A user who starts an attempt for a team they are not in is added to that team, which
            // later lets them pass the membership checks on reads.
            if (!teamAssessment.Team.Users.Select(x => x.Id).Contains(owner.Id))
            {
                var teamOwner = _userService.GetById(owner.Id);

                teamAssessment.Team.Users.Add(teamOwner);

            }

            // The attempt, its responses and any membership change are saved together in one Save.
            _teamAssessmentRepository.Create(teamAssessment);
            _teamAssessmentRepository.Save();

            var result = TeamAssessmentMapper.Convert(teamAssessment);
            result.IsCompletedByMe = IsCurrentUserAssessmentOwner(teamAssessment);

            logger.Debug("Created new team assessment. {{ \"Entity\": {0} \"Dto\": {1} }}", SOLLALIO.Framework.Logging.JsonSerializer.SerializeObject(teamAssessment), Newtonsoft.Json.JsonConvert.SerializeObject(result));

            return result;
        }

        /// <summary>
        /// True for a role granting ASSESSMENT_DETAILS with Write privilege, or for an admin role
        /// granting ASSESSMENT_DETAILS at any privilege; permission names are matched against the
        /// enum's string form.
        /// </summary>
        private bool UserHasPermissionToViewAllAssessments()
        {
            var roles = _userService.GetCurrentUserRoles();

            // Developer Role
            var isDeveloper = roles.Any(x => x.Permissions.Any(p => p.Name == Entity.Security.Permissions.ASSESSMENT_DETAILS.ToString()
                                                            && p.Privileges == Entity.Security.Permission.ValidPermissions.Write));
            var isClientContact = roles.Any(x => x.Permissions.Any(p => p.Name == Entity.Security.Permissions.ASSESSMENT_DETAILS.ToString())
                                                 && x.IsAdmin);
            return isDeveloper || isClientContact;
        }
        #endregion
    }
}
