/*
 * Creates, finds, searches and updates teams through a generic team repository, mapping entities
 * to TeamDTO with TeamMapper. Team names are treated as unique ignoring case, so both creation and
 * update check for a clash before saving. A newly created team starts with the current user as a
 * member. Creates and updates are logged with entity and DTO snapshots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using Newtonsoft.Json;
using SOLLALIO.Framework;
using SOLLALIO.Framework.Logging;
using SOLLALIO.Galileo.BLL.Mappers;
using SOLLALIO.Galileo.BLL.Security;
using SOLLALIO.Galileo.Data.Repositories;
using SOLLALIO.Galileo.Entity;
using SOLLALIO.Galileo.Entity.Security;
using SOLLALIO.Galileo.Model;
using JsonSerializer = SOLLALIO.Framework.Logging.JsonSerializer;

namespace SOLLALIO.Galileo.BLL
{
    public class TeamService : ITeamService
    {
        private readonly IRepository<Team> _teamRepository;
        private readonly IUserService _userService;

        public TeamService(IRepository<Team> teamRepository, IUserService userService)
        {
            if (teamRepository == null) throw new ArgumentNullException(nameof(teamRepository));
            if (userService == null) throw new ArgumentNullException(nameof(userService));

            _teamRepository = teamRepository;
            _userService = userService;
        }

        public void CreateTeam(TeamDTO dto)
        {
            // The name check ignores case; a null or blank name is never reported as existing, so
            // it passes this check.
            if (TeamExists(dto.Name))
                throw new RecordValidationException("A team already exists with that name.");

            var team = new Team
            {
                Name = dto.Name,
                Info = dto.Info
            };

            var user = _userService.GetCurrentUser();
            if (user == null)
                throw new RecordValidationException("Unable to determine the current user.");

            // The creator is reloaded by Id and added as the team's first member.
            var newUser = _userService.GetById(user.Id);
            team.Users.Add(newUser);

            _teamRepository.Create(team);
            _teamRepository.Save();
            // Copied back after Save so the caller's DTO carries the stored team's Id.
            dto.Id = team.Id;

            logger.Debug("Created new team. {{ \"Entity\": {0} \"Dto\": {1} }}", JsonSerializer.SerializeObject(team), JsonConvert.SerializeObject(dto));
        }

        public TeamDTO GetById(int id)
        {
            return TeamMapper.Convert(_teamRepository.GetById(id));
        }

        public TeamDTO GetByName(string name)
        {
            if (!string.IsNullOrWhiteSpace(name))
            {
                // Both sides are lowered, so "Red Team" finds "red team"; only the first match is
                // mapped, and blank input returns null without a query.
                var lowerCaseName = name.ToLower();
                return TeamMapper.Convert(
                    _teamRepository.Get(t => t.Name.ToLower().Equals(lowerCaseName)).FirstOrDefault());
            }

            return null;
        }

        public IEnumerable<TeamDTO> SearchByName(string name)
        {
            if (!string.IsNullOrWhiteSpace(name))
            {
                // Splits on single spaces and matches any word as a case-insensitive substring, so
                // "red blue" returns teams whose names contain "red" or "blue". Consecutive spaces
                // produce an empty word, which every name contains, and the result is a deferred
                // query mapped on enumeration.
                var words = name.Split(' ');
                return _teamRepository.Get(x => words.Any(w => x.Name.ToLower().Contains(w.ToLower()))).Select(x => TeamMapper.Convert(x));
            }

            return new List<TeamDTO>();
        }

        public bool TeamExists(string name)
        {
            if (!string.IsNullOrWhiteSpace(name))
            {
                var lowerCaseName = name.ToLower();
                return
                    _teamRepository.GetExists(t => t.Name.ToLower().Equals(lowerCaseName));
            }
            return false;
        }

        public bool TeamExists(int id)
        {
            return
                _teamRepository.GetExists(t => t.Id.Equals(id));
        }

        public void UpdateTeam(TeamDTO dto)
        {
            var team = _teamRepository.GetById(dto.Id);
            // The snapshots are taken before TeamMapper.Convert changes the entity, so the log
            // shows both the old and the new values.
            var oldTeam = JsonSerializer.SerializeObject(team);
            var oldTeamDto = JsonConvert.SerializeObject(dto);

            if (team == null)
                throw new RecordNotFoundException("Team does not exist.");
            // Excluding the team's own Id lets an update keep its current name or change only its
            // casing.
            if (_teamRepository.GetExists(x => x.Name.ToLower().Equals(dto.Name.ToLower()) && !x.Id.Equals(dto.Id)))
                throw new RecordValidationException("The updated team name already exists.");

            TeamMapper.Convert(dto, team);
            _teamRepository.Update(team);
            _teamRepository.Save();
            logger.Debug("Updated team. {{ \"New Entity\": {0} \"New DTO\": {1} \"Original Entity\":{2} \"Original DTO\": {3} }}", JsonSerializer.SerializeObject(team), JsonConvert.SerializeObject(dto), oldTeam, oldTeamDto);
        }

        protected static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
