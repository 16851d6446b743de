/*
 * Shares a completed team assessment, or the playbook tied to one, with the current user by adding
 * that user to the assessment's team. Both paths load the team assessment with its related data
 * and reject missing, disabled or unsubmitted ones with exceptions. They return quietly when the
 * current user is the owner, and otherwise update and save through the team assessment repository.
 * User lookups go through IUserService.
 */
using System;
using NLog;
using SOLLALIO.Framework;
using SOLLALIO.Framework.Logging;
using SOLLALIO.Galileo.BLL.Security;
using SOLLALIO.Galileo.Data.Repositories;
using SOLLALIO.Galileo.Entity;
using SOLLALIO.Galileo.Entity.Security;

namespace SOLLALIO.Galileo.BLL
{
    public class SharingService : ISharingService
    {
        private readonly IReadOnlyRepository<Playbook> _playbookRepository;
        private readonly ITeamAssessmentRepository _teamAssessmentRepository;
        private readonly IUserService _userService;

        public SharingService(ITeamAssessmentRepository teamAssessmentRepository, IPlaybookRepository playbookRepository, IUserService userService)
        {
            // All three dependencies are required; any null one throws ArgumentNullException.
            if (teamAssessmentRepository == null) throw new ArgumentNullException(nameof(teamAssessmentRepository));
            if (playbookRepository == null) throw new ArgumentNullException(nameof(playbookRepository));
            if (userService == null) throw new ArgumentNullException(nameof(userService));

            _teamAssessmentRepository = teamAssessmentRepository;
            _playbookRepository = playbookRepository;
            _userService = userService;
        }

        public void SharePlaybook(int playbookId)
        {
            // The string names the related data that the later checks and the team update read:
            // team users, assessment and playbook.
            var teamAssessment = _teamAssessmentRepository.GetOne(x => x.PlaybookId == playbookId, "Team.Users,Assessment,Playbook");
            if (teamAssessment == null)
                throw new RecordNotFoundException("Team Assessment for playbook does not exist.");

            if (teamAssessment.Playbook == null)
                throw new RecordNotFoundException("Playbook does not exist.");

            if (!teamAssessment.Assessment.IsEnabled)
                throw new RecordValidationException("Assessment for playbook is disabled.");

            // Completed is nullable, and having no value means the assessment was not submitted,
            // so sharing is refused.
            if (!teamAssessment.Completed.HasValue)
                throw new RecordValidationException("The team assessment has not been submitted. Only playbooks for completed assessments can be shared.");

            var user = _userService.GetCurrentUser();

            // An owner is not added to the team; the method returns without saving anything.
            if (teamAssessment.Playbook.OwnerId == user.Id)
                return;

            // The current user is fetched again by Id, and that instance is added to the team; the
            // share consists of this team membership, persisted by Update and Save.
            var newUser = _userService.GetById(user.Id);
            teamAssessment.Team.Users.Add(newUser);

            _teamAssessmentRepository.Update(teamAssessment);
            _teamAssessmentRepository.Save();
            logger.Debug("Shared playbook id = {0} owned by = {1} with user = {2}", teamAssessment.Playbook.Id, teamAssessment.Playbook.OwnerId, user.Username);
        }

        public void ShareTeamAssessment(int assessmentId, int teamId)
        {
            var teamAssessment = _teamAssessmentRepository.GetOne(x => x.AssessmentId.Equals(assessmentId) && x.TeamId.Equals(teamId), "Team.Users,Assessment");
            if (teamAssessment == null)
                throw new RecordNotFoundException("Team Assessment does not exist.");

            if (!teamAssessment.Assessment.IsEnabled)
                throw new RecordValidationException("Assessment is disabled");

            if (!teamAssessment.Completed.HasValue)
                throw new RecordValidationException("The team assessment has not been submitted. Only completed assessments can be shared.");

            var user = _userService.GetCurrentUser();

            // Ownership here is checked against the team assessment's OwnerId rather than a
            // playbook owner.
            if (teamAssessment.OwnerId == user.Id)
                return;

            var newUser = _userService.GetById(user.Id);
            teamAssessment.Team.Users.Add(newUser);

            _teamAssessmentRepository.Update(teamAssessment);
            _teamAssessmentRepository.Save();
            logger.Debug("Shared team assessment id = {0} created by = {1} with user = {2}", teamAssessment.Id, teamAssessment.OwnerId, user.Username);
        }

        protected static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
