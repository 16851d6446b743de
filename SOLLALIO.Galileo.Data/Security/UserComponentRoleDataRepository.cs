namespace SOLLALIO.Galileo.Data.Security
{
    #region Namespaces

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using Entity.Security;
    using SOLLALIO.Framework.Data;

    #endregion

    /// <summary>
    /// Data access for the links between a user and a role. A single user can have several of these
    /// records.
    /// </summary>
    public class UserComponentRoleDataRepository : DataRepositoryBase<UserComponentRole>
    {
        #region Member Variables

        private readonly ApplicationDataContextFactory _applicationContextFactory;

        #endregion

        public UserComponentRoleDataRepository(IDataContextFactory contextFactory)
            : base(contextFactory)
        {
            _applicationContextFactory = (ApplicationDataContextFactory)contextFactory;
        }

        /// <summary>
        /// Gets all the user component roles that belong to a user.
        /// </summary>
        /// <param name="userId">The id of the user to get the component roles for.</param>
        /// <returns>The collection of found component roles for the specified user.</returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public List<UserComponentRole> GetAllByUser(int userId)
        {
            // Ids of zero or below are rejected up front; a positive id with no matches returns
            // whatever GetAll yields for no rows.
            if (userId <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(userId));
            }

            return GetAll(r => r.UserId == userId);
        }

        /// <summary>
        /// Gets all the user component roles that belong to a user.
        /// </summary>
        /// <param name="user">The user to get the component roles for.</param>
        /// <returns>The component roles for the specified user.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public List<UserComponentRole> GetAllByUser(User user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            return GetAllByUser(user.Id);
        }

        /// <summary>
        /// Gets all the user component roles that belong to a user asynchronously.
        /// </summary>
        /// <param name="userId">The id of the user to get the component roles for.</param>
        /// <returns>A task containing the component roles for the specified user.</returns>
        public Task<List<UserComponentRole>> GetAllByUserAsync(int userId)
        {
            return Task.Run(() =>
            {
                return GetAllByUser(userId);
            });
        }

        /// <summary>
        /// Gets all the user component roles that belong to a user asynchronously.
        /// </summary>
        /// <param name="user">The user to get the component roles for.</param>
        /// <returns>A task containing the component roles for the specified user.</returns>
        public Task<List<UserComponentRole>> GetAllByUserAsync(User user)
        {
            return Task.Run(() =>
            {
                return GetAllByUser(user);
            });
        }

        /// <summary>
        /// Sets the role of a user component role.
        /// </summary>
        /// <param name="userComponentRoleId">The id of the user component role to set the role for.</param>
        /// <param name="roleId">The id of the role to set for the user component role.</param>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public void SetRole(int userComponentRoleId, int roleId)
        {
            // Range checks run before any context is opened, so obviously bad ids never reach the
            // database.
            if (userComponentRoleId <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(userComponentRoleId));
            }

            if (roleId <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(roleId));
            }

            using (var context = _applicationContextFactory.CreateContext())
            {
                // SingleOrDefault throws if more than one record shares the id, which treats a
                // duplicate id as an error rather than quietly picking one.
                var userComponentRole = QueryInclude(context.ComponentRoles)
                    .SingleOrDefault(s => s.Id == userComponentRoleId);

                var role = context.Roles.Find(roleId);

                // The role is validated before the component role, so when both are missing the
                // role error is the one reported.
                if (role == null || role.Id <= 0)
                {
                    throw new ArgumentException("Specified role does not exist or could not be found.");
                }

                if (userComponentRole == null || userComponentRole.Id <= 0)
                {
                    throw new ArgumentException("Specified user component role does not exist or could not be found.");
                }

                // The navigation property and the foreign key are both set so they agree within
                // this context and the change is saved whichever one Entity Framework reads.
                userComponentRole.Role = role;
                userComponentRole.RoleId = role.Id;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Sets the role of a user component role.
        /// </summary>
        /// <param name="componentRole">The user component role to set the role for.</param>
        /// <param name="role">The role to set for the user component role.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public void SetRole(UserComponentRole componentRole, Role role)
        {
            if (componentRole == null)
            {
                throw new ArgumentNullException(nameof(componentRole));
            }

            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }

            SetRole(componentRole.Id, role.Id);
        }

        /// <summary>
        /// Sets the role of a user component role asynchronously.
        /// </summary>
        /// <param name="userComponentRoleId">The id of the user component role to set the role for.</param>
        /// <param name="roleId">The id of the role to set for the user component role.</param>
        public Task SetRoleAsync(int userComponentRoleId, int roleId)
        {
            return Task.Run(() =>
            {
                SetRole(userComponentRoleId, roleId);
            });
        }

        /// <summary>
        /// Sets the role of a user component role asynchronously.
        /// </summary>
        /// <param name="componentRole">The user component role to set the role for.</param>
        /// <param name="role">The role to set for the user component role.</param>
        public Task SetRoleAsync(UserComponentRole componentRole, Role role)
        {
            return Task.Run(() =>
            {
                SetRole(componentRole, role);
            });
        }

        /// <summary>
        /// Sets the user of a user component role.
        /// </summary>
        /// <param name="userComponentRoleId">The id of the user component role to set the user for.</param>
        /// <param name="userId">The id of the user to set for the user component role.</param>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public void SetUser(int userComponentRoleId, int userId)
        {
            if (userComponentRoleId <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(userComponentRoleId));
            }

            if (userId <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(userId));
            }

            using (var context = _applicationContextFactory.CreateContext())
            {
                // Loaded through QueryInclude in the same context as the user, so the reassignment
                // is tracked and saved.
                var userComponentRole = QueryInclude(context.ComponentRoles)
                    .SingleOrDefault(s => s.Id == userComponentRoleId);

                var user = context.Users.Find(userId);

                // The user is validated before the component role, so a missing user is reported
                // first.
                if (user == null || user.Id <= 0)
                {
                    throw new ArgumentException("Specified user does not exist or could not be found.");
                }

                if (userComponentRole == null || userComponentRole.Id <= 0)
                {
                    throw new ArgumentException("Specified user component role does not exist or could not be found.");
                }

                // As in SetRole, the navigation property and the key are set together so they
                // cannot disagree when saved.
                userComponentRole.User = user;
                userComponentRole.UserId = user.Id;
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Sets the user of a user component role.
        /// </summary>
        /// <param name="componentRole">The the user component role to set the user for.</param>
        /// <param name="user">The the user to set for the user component role.</param>
        public void SetUser(UserComponentRole componentRole, User user)
        {
            if (componentRole == null)
            {
                throw new ArgumentNullException(nameof(componentRole));
            }

            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            SetUser(componentRole.Id, user.Id);
        }

        /// <summary>
        /// Sets the user of a user component role asynchronously.
        /// </summary>
        /// <param name="userComponentRoleId">The user component role id to set the user for.</param>
        /// <param name="userId">The user id to set for the user component role.</param>
        public Task SetUserAsync(int userComponentRoleId, int userId)
        {
            return Task.Run(() =>
            {
                SetUser(userComponentRoleId, userId);
            });
        }

        /// <summary>
        /// Sets the user of a user component role asynchronously.
        /// </summary>
        /// <param name="componentRole">The user component role to set the user for.</param>
        /// <param name="user">The user to set for the user component role.</param>
        public Task SetUserAsync(UserComponentRole componentRole, User user)
        {
            return Task.Run(() =>
            {
                SetUser(componentRole, user);
            });
        }

        /// <summary>
        /// Registers all the data context includes necessary for the entity.
        /// </summary>
        protected override void RegisterIncludes()
        {
            // These includes load the linked User and Role with each record returned by GetAll and
            // the QueryInclude calls.
            _includes.Add(r => r.User);
            _includes.Add(r => r.Role);
        }
    }
}
