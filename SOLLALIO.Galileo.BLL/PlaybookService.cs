using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using NLog;
using SOLLALIO.Framework.Logging;

using SOLLALIO.Galileo.BLL.Mappers;

using SOLLALIO.Galileo.Data.Repositories;
using SOLLALIO.Galileo.Entity.Security;

using SOLLALIO.Galileo.Config;

using SOLLALIO.Galileo.BLL.Security;

using SOLLALIO.Galileo.Entity;

using SOLLALIO.Galileo.Model;
using SOLLALIO.Framework;
using User = SOLLALIO.Galileo.Entity.Security.User;

namespace SOLLALIO.Galileo.BLL
{
    /// <summary>
    /// A service to control playbooks.
    /// </summary>
    public class PlaybookService : IPlaybookService
    {
        /// <summary>
        /// A service to manage assessments.
        /// </summary>
        private readonly IAssessmentService _assessmentService;

        /// <summary>
        /// The repository used to persist playbooks.
        /// </summary>
        private readonly IPlaybookRepository _playbookRepository;

        /// <summary>
        /// A service to manage shareable link
        /// </summary>
        private readonly ISharingService _sharingService;

        /// <summary>
        /// The repository used to persist team assessments.
        /// </summary>
        private readonly ITeamAssessmentRepository _teamAssessmentRepository;

        /// <summary>
        /// The service used for user control.
        /// </summary>
        private readonly IUserService _userService;

        /// <summary>
        /// Initializes a new instance of the PlaybookService class with a playbook repository.
        /// </summary>
        /// <param name="playbookRepository">The playbook repository to use for database interactions.</param>
        /// <param name="teamAssessmentRepository">The team assessment repository to use for database interactions.</param>
        /// <param name="userService">The user service to use for authorization purposes.</param>
        /// <param name="assessmentService">The assessment service to get the category results.</param>
        /// <param name="sharingService">The sharing service used for link tokenization.</param>
        public PlaybookService(IPlaybookRepository playbookRepository, ITeamAssessmentRepository teamAssessmentRepository,
                               IUserService userService, IAssessmentService assessmentService, ISharingService sharingService)
        {
            if (playbookRepository == null)
            {
                throw new ArgumentNullException("playbookRepository");
            }

            if (teamAssessmentRepository == null)
            {
                throw new ArgumentNullException("teamAssessmentRepository");
            }

            if (userService == null)
            {
                throw new ArgumentNullException("userService");
            }

            if (assessmentService == null)
            {
                throw new ArgumentNullException("assessmentService");
            }

            if (sharingService == null)
            {
                throw new ArgumentNullException("sharingService");
            }

            _playbookRepository = playbookRepository;
            _teamAssessmentRepository = teamAssessmentRepository;
            _userService = userService;
            _assessmentService = assessmentService;
            _sharingService = sharingService;
        }

        /// <summary>
        /// Static logger for this class.
        /// </summary>
        protected static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Adds a commitment to a playbook.
        /// </summary>
        /// <param name="playbookId">The playbook to add the commitment to.</param>
        /// <param name="dto">The data transfer object to add.</param>
        /// <exception cref="RecordNotFoundException">Thrown if the playbook with the provided id does not exist.</exception>
        /// <exception cref="RecordValidationException">Thrown if the playbook is archived.</exception>
        public void AddCommitment(int playbookId, CommitmentDTO dto)
        {
            var entity = _playbookRepository.GetOne(x => x.Id.Equals(playbookId), "Commitments");
            if (entity == null)
            {
                throw new RecordNotFoundException("Playbook for commitment does not exist.");
            }

            if (entity.IsArchived)
            {
                throw new RecordValidationException("This playbook has been archived and is readonly.");
            }

            var commitment = new Commitment
            {
                CategoryId  = dto.CategoryId,
                DueDate     = dto.DueDate,
                Description = dto.Description,
                Name        = dto.Name,
                QuestionId  = dto.QuestionId,
                Status      = CommitmentMapper.Convert(dto.Status)
            };

            _playbookRepository.AddCommitment(entity, commitment);
            _playbookRepository.Update(entity);
            _playbookRepository.Save();

            CommitmentMapper.Convert(commitment, dto);

            logger.Debug("Created new commitment for playbook id = {0}. {{ \"Entity\": {1} \"Dto\": {2} }}", playbookId,
                         JsonSerializer.SerializeObject(commitment), Newtonsoft.Json.JsonConvert.SerializeObject(dto));
        }

        /// <summary>
        /// Creates a playbook for a team assessment.
        /// </summary>
        /// <param name="dto">The dto of the team assessment associated with the playbook.</param>
        /// <returns>The data transfer object of the playbook created.</returns>
        /// <exception cref="RecordValidationException">Thrown if the dto parameter is invalid, or the playbook already exists.</exception>
        public PlaybookDTO CreatePlaybookForTeamAssessment(TeamAssessmentDTO dto)
        {
            if (PlaybookExistsForTeamAssessment(dto.TeamAssessmentId))
            {
                throw new RecordValidationException("A playbook already exists for the team.");
            }

            if (!dto.Completed.HasValue)
            {
                throw new RecordValidationException("The team assessment must be completed to create a playbook");
            }

            var playbook = new PlaybookDTO
            {
                TeamAssessment = dto
            };

            CreatePlaybook(playbook);

            return playbook;
        }

        #region delete-commitment

        /// <summary>
        /// Deletes a commitment from a playbook.
        /// </summary>
        /// <param name="playbookId">The playbook to get the commitment from.</param>
        /// <param name="commitmentId">The commitment to delete.</param>
        /// <exception cref="RecordNotFoundException">Thrown if the playbook with the provided id does not exist.</exception>
        /// <exception cref="RecordValidationException">Thrown if the user does not have permission to delete a commitment,
        /// or the playbook is archived.</exception>
        public void DeleteCommitment(int playbookId, int commitmentId)
        {
            var entity = _playbookRepository.GetOne(x => x.Id.Equals(playbookId), "Commitments");
            if (entity == null)
            {
                throw new RecordNotFoundException("Playbook for commitment does not exist.");
            }

            if (entity.IsArchived)
            {
                throw new RecordValidationException("This playbook has been archived and is readonly.");
            }

            var user = _userService.GetCurrentUser();

            if (!entity.OwnerId.Equals(user.Id))
            {
                throw new RecordValidationException(
                    "You do not have permission to edit commitments on this playbook.");
            }

            _playbookRepository.DeleteCommitment(entity, commitmentId);
            _playbookRepository.Update(entity);
            _playbookRepository.Save();

            logger.Debug("Deleted commitment with id = {0} from playbook id = {1}", commitmentId, playbookId);
        }

        #endregion

        #region all-playbooks

        /// <summary>
        /// Gets the available data transfer objects of playbooks.
        /// </summary>
        /// <returns>A collection of data transfer objects of playbooks.</returns>
        public IEnumerable<PlaybookDTO> GetAll()
        {
            var user = _userService.GetCurrentUser();
            Expression<Func<Playbook, bool>> expression;

            if (UserHasPermissionToViewAllPlaybooks())
            {
                expression = x => x.TeamAssessment.Assessment.IsEnabled;
            }
            else
            {
                expression = x => x.TeamAssessment.Assessment.IsEnabled 
                               && x.TeamAssessment.Team.Users.Select(u => u.Id).Contains(user.Id);
            }

            var entities = _playbookRepository.Get(expression,
                x => x.OrderBy(p => p.TeamAssessment.Team.Name),
                "Owner,Creator,TeamAssessment.Team.Users,TeamAssessment.Assessment,Commitments.Category");
            
            return entities.Select(p =>
            {
                var dto = PlaybookMapper.Convert(p);
                dto.TeamAssessment = null;
                dto.IsOwnedByMe = user.Id == p.Owner.Id;
                dto.WasCreatedByMe = user.Id == p.Creator.Id;
                return dto;
            });
        }

        /// <summary>
        /// Gets the available data transfer objects of playbooks for an assessment.
        /// </summary>
        /// <returns>A collection of data transfer objects of playbooks for an assessment.</returns>
        public IEnumerable<PlaybookDTO> GetAllForAssessment(int assessmentId)
        {
            if (!_assessmentService.AssessmentIsEnabled(assessmentId))
            {
                throw new RecordValidationException("The assessment is not enabled.");
            }
            var user = _userService.GetCurrentUser();
            Expression<Func<Playbook, bool>> expression;

            if (UserHasPermissionToViewAllPlaybooks())
            {
                expression = x => x.TeamAssessment.AssessmentId.Equals(assessmentId);
            }
            else
            {
                expression = x => x.TeamAssessment.AssessmentId.Equals(assessmentId)
                               && x.TeamAssessment.Team.Users.Select(u => u.Id).Contains(user.Id);
            }

            var entities = _playbookRepository.Get(expression,
                x => x.OrderBy(p => p.Owner.Id.Equals(user.Id) ? 0 : 1).ThenByDescending(p => p.LastUpdated), "Owner,Creator,TeamAssessment.Team");

            return entities.Select(p =>
            {
                var dto = PlaybookMapper.Convert(p);
                dto.TeamAssessment = null;
                dto.IsOwnedByMe = user.Id == p.Owner.Id;
                dto.WasCreatedByMe = user.Id == p.Creator.Id;
                return dto;
            });
        }

        #endregion

        #region view-playbook
        /// <summary>
        /// Gets a data transfer object of a playbook by the id.
        /// </summary>
        /// <param name="id">The id of the playbook.</param>
        /// <returns>A data transfer object of the playbook.</returns>
        /// <exception cref="RecordValidationException">Thrown if the playbook with the provided id does not exist, the user does not have permission to view the playbook, or the assessment is not enabled.</exception>
        public PlaybookDTO GetById(int id)
        {
            var currentUser = _userService.GetCurrentUser();
            
            var includePaths = "Owner, Creator, TeamAssessment.Team.Users, TeamAssessment.Assessment, TeamAssessment.Owner, TeamAssessment.Responses.Question.Category, TeamAssessment.Responses.Question.Answers, Commitments";
            var entity = _playbookRepository.GetOne(x=>x.Id.Equals(id), includePaths);
            if (entity == null)
            {
                throw new RecordNotFoundException("Playbook does not exist");
            }

            if (!HasPermissionToViewPlaybook(entity, currentUser))
            {
                throw new RecordValidationException("You do not have permission to view this playbook.");
            }

            if (!_assessmentService.AssessmentIsEnabled(entity.TeamAssessment.Assessment.Id))
            {
                throw new RecordValidationException("The assessment for this playbook is not enabled.");
            }

            var playbook = PlaybookMapper.Convert(entity);
            playbook.IsOwnedByMe = currentUser.Id == entity.Owner.Id;
            playbook.WasCreatedByMe = currentUser.Id == entity.Creator.Id;
            playbook.TeamAssessment.CategoryResults = _assessmentService.GetAssessmentCategoryResults(entity.TeamAssessment);

            return playbook;
        }
        #endregion

        /// <summary>
        /// Determines whether a playbook exists.
        /// </summary>
        /// <param name="id">The playbook id.</param>
        /// <returns>True if the playbook exists, false otherwise.</returns>
        public bool PlaybookExists(int id)
        {
            return _playbookRepository.GetExists(x => x.Id.Equals(id));

        }

        /// <summary>
        /// Determines whether a playbook exists for a team assessment.
        /// </summary>
        /// <param name="teamAssessmentId">The team assessment id.</param>
        /// <returns>True if a playbook exists for the team assessment, false otherwise.</returns>
        public bool PlaybookExistsForTeamAssessment(int teamAssessmentId)
        {
            return _playbookRepository.GetExists(x => x.TeamAssessment.Id == teamAssessmentId);
        }

        /// <summary>
        /// Determines whether a playbook exists for a team assessment.
        /// </summary>
        /// <param name="teamAssessment">The team assessment dto.</param>
        /// <returns>True if a playbook exists for the team assessment, false otherwise.</returns>
        public bool PlaybookExistsForTeamAssessment(TeamAssessmentDTO teamAssessment)
        {
            return _playbookRepository.GetExists(x => x.TeamAssessment.Id == teamAssessment.TeamAssessmentId);
        }

        /// <summary>
        /// Shares a read-only playbook
        /// </summary>
        /// <param name="playbookId">Playbook to share</param>
        public void SharePlaybook(int playbookId)
        {
            _sharingService.SharePlaybook(playbookId);
        }

        /// <summary>
        /// Updates a commitment on a playbook.
        /// </summary>
        /// <param name="playbookId">The playbook to get the commitment from.</param>
        /// <param name="dto">The data transfer object to update.</param>
        /// <exception cref="RecordNotFoundException">Thrown if the playbook or the commitment does not exist.</exception>
        /// <exception cref="RecordValidationException">Thrown if the user does not have permission to edit the commitment, or the playbook is archived.</exception>
        public void UpdateCommitment(int playbookId, CommitmentDTO dto)
        {
            var entity = _playbookRepository.GetOne(x => x.Id.Equals(playbookId), "Commitments");
            if (entity == null)
            {
                throw new RecordNotFoundException("Playbook for commitment does not exist.");
            }

            if (entity.IsArchived)
            {
                throw new RecordValidationException("This playbook has been archived and is readonly.");
            }

            var commitment = entity.Commitments.FirstOrDefault(x => x.Id.Equals(dto.Id));
            var originalEntity = commitment;
            var originalDto = dto;

            if (commitment == null)
            {
                throw new RecordNotFoundException("Commitment does not exist.");
            }

            var user = _userService.GetCurrentUser();

            if (!entity.OwnerId.Equals(user.Id))
            {
                throw new RecordValidationException("You do not have permission to edit commitments on this playbook.");
            }

            CommitmentMapper.Convert(dto, commitment);
            _playbookRepository.Update(entity);
            _playbookRepository.Save();

            CommitmentMapper.Convert(commitment, dto);

            logger.Debug("Updated commitment for playbook id = {0}. {{ \"New Entity\": {1} \"New DTO\": {2} \"Original Entity\":{3} \"Original DTO\": {4} }}", playbookId,
                         JsonSerializer.SerializeObject(commitment), Newtonsoft.Json.JsonConvert.SerializeObject(dto),
                         JsonSerializer.SerializeObject(originalEntity), Newtonsoft.Json.JsonConvert.SerializeObject(originalDto));
        }

        /// <summary>
        /// Updates a playbook.
        /// </summary>
        /// <param name="dto">The data transfer object containing the updated property values.</param>
        /// <exception cref="RecordNotFoundException">Thrown if the playbook with the provided id does not exist.</exception>
        /// <exception cref="RecordValidationException">Thrown if the user does not have permission to edit the playbook, or the playbook is archived.</exception>
        public void UpdatePlaybook(PlaybookDTO dto)
        {
            var user = _userService.GetCurrentUser();

            var entity = _playbookRepository.GetOne(x => x.Id.Equals(dto.Id), "Commitments");
            var originalEntity = entity;
            var originalDto = dto;

            if (entity == null)
            {
                throw new RecordNotFoundException("Playbook does not exist.");
            }

            if (entity.IsArchived)
            {
                throw new RecordValidationException("This playbook has been archived and is readonly.");
            }

            if (!entity.OwnerId.Equals(user.Id) && !UserHasPermissionToEditPlaybookOwner())
            {
                throw new RecordValidationException("You do not have permission to edit this playbook.");
            }

            UpdatePlaybookOwner(entity, dto.OwnerId);
            
            PlaybookMapper.Convert(dto, entity);
            _playbookRepository.Update(entity);
            _playbookRepository.Save();

            PlaybookMapper.Convert(entity, dto);
            dto.IsOwnedByMe = user.Id == entity.OwnerId;

            logger.Debug("Updated playbook. {{ \"New Entity\": {0} \"New DTO\": {1} \"Original Entity\":{2} \"Original DTO\": {3} }}", 
                         JsonSerializer.SerializeObject(entity), Newtonsoft.Json.JsonConvert.SerializeObject(dto),
                         JsonSerializer.SerializeObject(originalEntity), Newtonsoft.Json.JsonConvert.SerializeObject(originalDto));
        }

        #region create-playbook

        /// <summary>
        /// Create a playbook from the data transfer object.
        /// </summary>
        /// <param name="dto">The data transfer object of the playbook.</param>
        /// <exception cref="RecordNotFoundException">Thrown if the team assessment with the id in the dto does not exist.</exception>
        private void CreatePlaybook(PlaybookDTO dto)
        {
            var user = _userService.GetCurrentUser();
            var currentUser = _userService.GetById(user.Id);

            var teamAssessment = _teamAssessmentRepository.GetOne(x => x.Id == dto.TeamAssessment.TeamAssessmentId, "Team.Users");
            if (teamAssessment == null)
            {
                throw new RecordNotFoundException("Team Assessment does not exist.");
            }
            
            var playbooks = _playbookRepository.Get(x => x.Id == dto.TeamAssessment.TeamAssessmentId && !x.IsArchived);
            if (playbooks.Any())
            {
                playbooks.Select(x => { x.IsArchived = true; _playbookRepository.Update(x); return x.Id; }).ToList();
            }

            if (!teamAssessment.Team.Users.Select(x => x.Id).Contains(user.Id))
            {
                teamAssessment.Team.Users.Add(currentUser);
            }

            var entity = new Playbook
            {
                Creator = currentUser,
                Owner = currentUser,
                TeamAssessment = teamAssessment,
            };

            _playbookRepository.Create(entity);
            teamAssessment.PlaybookId = entity.Id;
            _teamAssessmentRepository.Update(teamAssessment);
            _playbookRepository.Save();
            entity.TeamAssessment.Team = null;

            PlaybookMapper.Convert(entity, dto);
            dto.IsOwnedByMe = true;
            dto.WasCreatedByMe = true;

            logger.Debug("Created new playbook. {{ \"Entity\": {0} \"Dto\": {1} }}", JsonSerializer.SerializeObject(entity),
                         Newtonsoft.Json.JsonConvert.SerializeObject(dto));
        }

        #endregion

        #region permissions

        /// <summary>
        /// Determines whether the user has permission to view a playbook.
        /// </summary>
        /// <param name="playbook">The playbook to access control on.</param>
        /// <param name="user">The user to attempt to get permission for.</param>
        /// <returns>A boolean value indicating permission to view the playbook.</returns>
        private bool HasPermissionToViewPlaybook(Playbook playbook, User user)
        {
            return playbook.TeamAssessment.Team.Users.Select(u => u.Id).Contains(user.Id) 
                || UserHasPermissionToViewAllPlaybooks();
        }

        /// <summary>
        /// Updates the owner of the playbook if the user has permission to do so.
        /// </summary>
        /// <param name="playbook">The playbook to update.</param>
        /// <param name="newOwnerId">The id of the user who will be the new owner.</param>
        private void UpdatePlaybookOwner(Playbook playbook, int newOwnerId)
        {
            var user = _userService.GetCurrentUser();

            if (!playbook.OwnerId.Equals(newOwnerId))
            {
                if (!playbook.OwnerId.Equals(user.Id) && !UserHasPermissionToEditPlaybookOwner())
                {
                    throw new RecordValidationException("Only the owner of the playbook can switch owners.");
                }

                var newOwner = _userService.GetById(newOwnerId);
                if (newOwner == null)
                {
                    throw new RecordNotFoundException("The new owner does not exist.");
                }

                var teamAssessment = _teamAssessmentRepository.GetOne(x=>x.Id == playbook.Id, "Team.Users");

                if (!teamAssessment.Team.Users.Select(u => u.Id).Contains(newOwnerId))
                {
                    teamAssessment.Team.Users.Add(newOwner);
                    _teamAssessmentRepository.Update(teamAssessment);
                }

                playbook.OwnerId = newOwnerId;
            }
        }

        /// <summary>
        /// Determines whether the user has permission to manage the owner of a playbook.
        /// </summary>
        /// <returns>A boolean value representing said permission.</returns>
        private bool UserHasPermissionToEditPlaybookOwner()
        {
            var roles = _userService.GetCurrentUserRoles();

            var canManageOwners = roles.Any(x => x.Permissions.Any(p => p.Name == Permissions.PLAYBOOK_OWNER.ToString() && p.Privileges == Entity.Security.Permission.ValidPermissions.Write));
            var isAdmin = roles.Any(x => x.Permissions.Any(p => p.Name == Permissions.PLAYBOOK_OWNER.ToString())
                && x.IsAdmin);

            return canManageOwners || isAdmin;
        }

        /// <summary>
        /// Determines whether the user has permission to view all the playbooks.
        /// </summary>
        /// <returns>A boolean value representing the permission.</returns>
        private bool UserHasPermissionToViewAllPlaybooks()
        {
            var roles = _userService.GetCurrentUserRoles();

            var hasExecViewPermission = roles.Any(x => x.Permissions.Any(p => p.Name == Permissions.PLAYBOOK_DETAILS.ToString() && p.Privileges == Entity.Security.Permission.ValidPermissions.Read));
            var hasAllViewPermission  = roles.Any(x => x.Permissions.Any(p => p.Name == Permissions.PLAYBOOK_DETAILS.ToString())
                && x.IsAdmin);

            return hasExecViewPermission || hasAllViewPermission;
        }

        #endregion
    }
}
