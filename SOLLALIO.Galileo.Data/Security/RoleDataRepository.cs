namespace SOLLALIO.Galileo.Data.Security
{
    #region Namespaces

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Linq.Expressions;
    using SOLLALIO.Framework.Data;
    using Entity.Security;
    using SOLLALIO.Framework.Extensions;

    #endregion

    /// <summary>
    /// The data repository class used to handle managing roles.
    /// </summary>
    public class RoleDataRepository : DataRepositoryBase<Role>, IRoleDataRepository
    {
        #region Member Variables

        /// <summary>
        /// The factory is kept as its concrete type so the methods below can reach the Roles,
        /// Permissions and Users sets; the base class also receives it.
        /// </summary>
        private readonly ApplicationDataContextFactory _applicationContextFactory;

        #endregion

        /// <summary>
        /// Each write method opens and disposes its own context, so entities passed in are used
        /// only for their ids and are never attached or saved themselves.
        /// </summary>
        public RoleDataRepository(ApplicationDataContextFactory contextFactory)
            : base(contextFactory)
        {
            _applicationContextFactory = contextFactory;
        }

        /// <summary>
        /// Gets a role by its name.
        /// </summary>
        /// <param name="roleName">The name of the role to get.</param>
        /// <returns>The role that was found.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public Role GetByName(string roleName)
        {
            // An empty name is rejected the same way as a null one, so both surface as
            // ArgumentNullException.
            if (string.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException(nameof(roleName));
            }

            // The name match ignores case under the current culture, so the same name can match
            // differently when the thread culture changes.
            return Get(r => r.Name.Equals(roleName, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Gets a role by its name asynchronously.
        /// </summary>
        /// <param name="roleName">The name of the role to get.</param>
        /// <returns>A task containing the role results.</returns>
        public Task<Role> GetByNameAsync(string roleName)
        {
            // The synchronous lookup runs on a thread-pool thread; the database call itself stays
            // blocking, and any exception surfaces when the task is awaited.
            return Task.Run(() =>
            {
                return GetByName(roleName);
            });
        }

        /// <summary>
        /// Adds a permission to a role.
        /// </summary>
        /// <param name="roleId">The id of the role to add the permission to.</param>
        /// <param name="permissionId">The id of the permission to add to the role.</param>
        public void AddPermission(int roleId, int permissionId)
        {
            // The role, the permission and the save must all share this one context, otherwise the
            // relationship change would not be tracked and SaveChanges would write nothing.
            using (var context = _applicationContextFactory.CreateContext())
            {
                // The role is loaded through QueryInclude so its Users and Permissions collections
                // are filled before they are checked or changed below.
                var role = QueryInclude(context.Roles)
                    .FirstOrDefault(r => r.Id == roleId);

                // Both lookups run before either is validated, so a missing role is reported ahead
                // of a missing permission even when both are absent.
                var permission = context.Permissions.Find(permissionId);

                if (!role.IsModelPopulated())
                {
                    throw new ArgumentException("Specified role does not exist or could not be found.");
                }

                if (!permission.IsModelPopulated())
                {
                    throw new ArgumentException("Specified permission does not exist or could not be found.");
                }

                // Adding a permission the role already holds is a no-op with no save, so repeated
                // calls are harmless. Contains works by reference, which holds here because both
                // entities come from the same context.
                if (!role.Permissions.Contains(permission))
                {
                    role.Permissions.Add(permission);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Adds a permission to a role.
        /// </summary>
        /// <param name="role">The role to add the permission to.</param>
        /// <param name="permission">The permission to add to the role.</param>
        public void AddPermission(Role role, Permission permission)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }

            if (permission == null)
            {
                throw new ArgumentNullException(nameof(permission));
            }

            AddPermission(role.Id, permission.Id);
        }

        /// <summary>
        /// Adds a permission to a role asynchronously.
        /// </summary>
        /// <param name="roleId">The id of the role to add the permission to.</param>
        /// <param name="permissionId">The id of the permission to add to the role.</param>
        public Task AddPermissionAsync(int roleId, int permissionId)
        {
            return Task.Run(() =>
            {
                AddPermission(roleId, permissionId);
            });
        }

        /// <summary>
        /// Adds a permission to a role asynchronously.
        /// </summary>
        /// <param name="role">The role to add the permission to.</param>
        /// <param name="permission">The permission to add to the role.</param>
        public Task AddPermissionAsync(Role role, Permission permission)
        {
            return Task.Run(() =>
            {
                AddPermission(role, permission);
            });
        }

        /// <summary>
        /// Clears all the permissions from the role.
        /// </summary>
        /// <param name="roleId">The id of the role to remove the permissions from.</param>
        public void ClearPermissions(int roleId)
        {
            // Clearing needs the role's current permissions loaded through QueryInclude; otherwise
            // Clear would have nothing to remove and no links would be deleted.
            using (var context = _applicationContextFactory.CreateContext())
            {
                var role = QueryInclude(context.Roles)
                    .FirstOrDefault(r => r.Id == roleId);

                if (!role.IsModelPopulated())
                {
                    throw new ArgumentException("Specified role does not exist or could not be found.");
                }

                // This removes only the role-to-permission links. The permissions themselves
                // remain, and SaveChanges runs even when the collection was already empty.
                role.Permissions.Clear();
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Clears all the permissions from the role.
        /// </summary>
        /// <param name="role">The role to remove the permissions from.</param>
        public void ClearPermissions(Role role)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }

            ClearPermissions(role.Id);
        }

        /// <summary>
        /// Clears all the permissions from the role asynchronously.
        /// </summary>
        /// <param name="roleId">The id of the role to remove the permissions from.</param>
        public Task ClearPermissionsAsync(int roleId)
        {
            return Task.Run(() =>
            {
                ClearPermissions(roleId);
            });
        }

        /// <summary>
        /// Clears all the permissions from the role asynchronously.
        /// </summary>
        /// <param name="role">The the role to remove the permissions from.</param>
        public Task ClearPermissionsAsync(Role role)
        {
            return Task.Run(() =>
            {
                ClearPermissions(role);
            });
        }

        /// <summary>
        /// Gets all the permissions for a role.
        /// </summary>
        /// <param name="role">The role to get the permissions for.</param>
        /// <returns>The collection of permission for the role.</returns>
        public ICollection<Permission> GetPermissions(Role role)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }

            return GetPermissions(role.Id);
        }

        /// <summary>
        /// Gets all the permissions for a role.
        /// </summary>
        /// <param name="roleId">The id of the role to get the permissions for.</param>
        /// <returns>The collection of permission for the role.</returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public ICollection<Permission> GetPermissions(int roleId)
        {
            // Ids of zero or below are rejected before any query, so they raise
            // ArgumentOutOfRangeException instead of the not-found ArgumentException.
            if (roleId <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(roleId));
            }

            // This read goes through the base repository rather than a context opened here, so
            // whether Permissions is filled depends on the includes registered below.
            var role = Get(roleId);

            if (role == null)
            {
                throw new ArgumentException("Specified role does not exist or could not be found.");
            }

            return role.Permissions;
        }

        /// <summary>
        /// Gets all the permissions for a role asynchronously.
        /// </summary>
        /// <param name="role">The role to get the permissions for.</param>
        /// <returns>A task containing the collection of permissions for the role.</returns>
        public Task<ICollection<Permission>> GetPermissionsAsync(Role role)
        {
            // Unlike the synchronous overload, a null role here throws NullReferenceException at
            // once, before any task is created, rather than ArgumentNullException.
            return GetPermissionsAsync(role.Id);
        }

        /// <summary>
        /// Gets all the permissions for a role asynchronously.
        /// </summary>
        /// <param name="id">The id of the role to get the permissions for.</param>
        /// <returns>A task containing the collection of permissions for the role.</returns>
        public Task<ICollection<Permission>> GetPermissionsAsync(int id)
        {
            return Task.Run(() =>
            {
                return GetPermissions(id);
            });
        }

        /// <summary>
        /// Removes a specified permission from a role.
        /// </summary>
        /// <param name="roleId">The id of the role to remove the permission from.</param>
        /// <param name="permissionId">The id of the permission to remove from the role.</param>
        public void RemovePermission(int roleId, int permissionId)
        {
            // Same single-context rule as AddPermission: the role and permission must be tracked
            // by the same context for the removal to reach the database.
            using (var context = _applicationContextFactory.CreateContext())
            {
                var role = QueryInclude(context.Roles)
                    .FirstOrDefault(r => r.Id == roleId);

                var permission = context.Permissions.Find(permissionId);

                if (!role.IsModelPopulated())
                {
                    throw new ArgumentException("Specified role does not exist or could not be found.");
                }

                if (!permission.IsModelPopulated())
                {
                    throw new ArgumentException("Specified permission does not exist or could not be found.");
                }

                // Removing a permission the role does not hold is a no-op with no save.
                if (role.Permissions.Contains(permission))
                {
                    role.Permissions.Remove(permission);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Removes a specified permission from a role.
        /// </summary>
        /// <param name="role">The role to remove the permission from.</param>
        /// <param name="permission">The permission to remove from the role.</param>
        public void RemovePermission(Role role, Permission permission)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }

            if (permission == null)
            {
                throw new ArgumentNullException(nameof(permission));
            }

            RemovePermission(role.Id, permission.Id);
        }

        /// <summary>
        /// Removes a specified permission from a role asynchronously.
        /// </summary>
        /// <param name="roleId">The id of the role to remove the permission from.</param>
        /// <param name="permissionId">The id of the permission to remove from the role.</param>
        public Task RemovePermissionAsync(int roleId, int permissionId)
        {
            return Task.Run(() =>
            {
                RemovePermission(roleId, permissionId);
            });
        }

        /// <summary>
        /// Removes a specified permission from a role asynchronously.
        /// </summary>
        /// <param name="role">The the role to remove the permission from.</param>
        /// <param name="permission">The permission to remove from the role.</param>
        public Task RemovePermissionAsync(Role role, Permission permission)
        {
            return Task.Run(() =>
            {
                RemovePermission(role, permission);
            });
        }

        /// <summary>
        /// Adds a user to a role.
        /// </summary>
        /// <param name="roleId">The id of the role to add the user to.</param>
        /// <param name="userId">The id of the user to add to the role.</param>
        public void AddUser(int roleId, int userId)
        {
            // The role and the user are loaded in one context so the new link is tracked and saved
            // together.
            using (var context = _applicationContextFactory.CreateContext())
            {
                var role = QueryInclude(context.Roles)
                    .FirstOrDefault(r => r.Id == roleId);

                var user = context.Users.Find(userId);

                if (!role.IsModelPopulated())
                {
                    throw new ArgumentException("Specified role does not exist or could not be found.");
                }

                if (!user.IsModelPopulated())
                {
                    throw new ArgumentException("Specified user does not exist or could not be found.");
                }

                // A user already in the role is not added again and nothing is saved.
                if (!role.Users.Contains(user))
                {
                    role.Users.Add(user);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Adds a user to a role.
        /// </summary>
        /// <param name="role">The the role to add the user to.</param>
        /// <param name="user">The user to add to the role.</param>
        public void AddUser(Role role, User user)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }

            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            AddUser(role.Id, user.Id);
        }

        /// <summary>
        /// Adds a user to a role asynchronously.
        /// </summary>
        /// <param name="roleId">The id of the role to add the user to.</param>
        /// <param name="userId">The id of the user to add to the role.</param>
        public Task AddUserAsync(int roleId, int userId)
        {
            return Task.Run(() =>
            {
                AddUser(roleId, userId);
            });
        }

        /// <summary>
        /// Adds a user to a role asynchronously.
        /// </summary>
        /// <param name="role">The the role to add the user to.</param>
        /// <param name="user">The user to add to the role.</param>
        public Task AddUserAsync(Role role, User user)
        {
            return Task.Run(() =>
            {
                AddUser(role, user);
            });
        }

        /// <summary>
        /// Clears all the users from the role.
        /// </summary>
        /// <param name="roleId">The id of the role to remove the users from.</param>
        public void ClearUsers(int roleId)
        {
            using (var context = _applicationContextFactory.CreateContext())
            {
                var role = QueryInclude(context.Roles)
                    .FirstOrDefault(r => r.Id == roleId);

                if (!role.IsModelPopulated())
                {
                    throw new ArgumentException("Specified role does not exist or could not be found.");
                }

                // Only the membership links are removed; the user records themselves remain.
                role.Users.Clear();
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Clears all the users from the role.
        /// </summary>
        /// <param name="role">The role to remove the users from.</param>
        public void ClearUsers(Role role)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }

            ClearUsers(role.Id);
        }

        /// <summary>
        /// Clears all the users from the role asynchronously.
        /// </summary>
        /// <param name="roleId">The id of the role to remove the users from.</param>
        public Task ClearUsersAsync(int roleId)
        {
            return Task.Run(() =>
            {
                ClearUsers(roleId);
            });
        }

        /// <summary>
        /// Clears all the users from the role asynchronously.
        /// </summary>
        /// <param name="role">The the role to remove the users from.</param>
        public Task ClearUsersAsync(Role role)
        {
            return Task.Run(() =>
            {
                ClearUsers(role);
            });
        }

        /// <summary>
        /// Gets all the users for a role.
        /// </summary>
        /// <param name="role">The role to get the users for.</param>
        /// <returns>The collection of users for the role.</returns>
        public ICollection<User> GetUsers(Role role)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }

            return GetUsers(role.Id);
        }

        /// <summary>
        /// Gets all the users for a role.
        /// </summary>
        /// <param name="roleId">The id of the role to get the users for.</param>
        /// <returns>The collection of users for the role.</returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        /// <exception cref="ArgumentException"></exception>
        public ICollection<User> GetUsers(int roleId)
        {
            if (roleId <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(roleId));
            }

            // Unlike GetPermissions, this looks the role up by predicate rather than by id; the
            // result is the role's Users collection as loaded by the base repository.
            var role = Get(r => r.Id == roleId);

            if (role == null)
            {
                throw new ArgumentException("Specified role does not exist or could not be found.");
            }

            return role.Users;
        }

        /// <summary>
        /// Gets all the users for a role asynchronously.
        /// </summary>
        /// <param name="role">The role to get the users for.</param>
        /// <returns>A task containing the collection of users for the role.</returns>
        public Task<ICollection<User>> GetUsersAsync(Role role)
        {
            return Task.Run(() =>
            {
                return GetUsers(role);
            });
        }

        /// <summary>
        /// Gets all the users for a role asynchronously.
        /// </summary>
        /// <param name="roleId">The id of the role to get the users for.</param>
        /// <returns>A task containing the collection of users for the role.</returns>
        public Task<ICollection<User>> GetUsersAsync(int roleId)
        {
            return Task.Run(() =>
            {
                return GetUsers(roleId);
            });
        }

        /// <summary>
        /// Removes a user from a role.
        /// </summary>
        /// <param name="role">The role to remove the user from.</param>
        /// <param name="user">The user to remove from the role.</param>
        public void RemoveUser(Role role, User user)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }

            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            RemoveUser(role.Id, user.Id);
        }

        /// <summary>
        /// Removes a specified user from a role.
        /// </summary>
        /// <param name="roleId">The id of the role to remove the user from.</param>
        /// <param name="userId">The id of the user to remove from the role.</param>
        public void RemoveUser(int roleId, int userId)
        {
            using (var context = _applicationContextFactory.CreateContext())
            {
                var role = QueryInclude(context.Roles)
                    .FirstOrDefault(r => r.Id == roleId);

                var user = context.Users.Find(userId);

                if (!role.IsModelPopulated())
                {
                    throw new ArgumentException("Specified role does not exist or could not be found.");
                }

                if (!user.IsModelPopulated())
                {
                    throw new ArgumentException("Specified user does not exist or could not be found.");
                }

                // Removing a user who is not in the role is a no-op with no save.
                if (role.Users.Contains(user))
                {
                    role.Users.Remove(user);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Removes a specified user from a role asynchronously.
        /// </summary>
        /// <param name="role">The the role to remove the user from.</param>
        /// <param name="user">The user to remove from the role.</param>
        public Task RemoveUserAsync(Role role, User user)
        {
            return Task.Run(() =>
            {
                RemoveUser(role, user);
            });
        }

        /// <summary>
        /// Registers all the data context includes necessary for the entity.
        /// </summary>
        protected override void RegisterIncludes()
        {
            // These includes are what fill role.Users and role.Permissions in the methods above;
            // if either is removed, the Contains, Add and Clear calls would act on an unloaded
            // collection.
            _includes.Add(r => r.Users);
            _includes.Add(r => r.Permissions);
        }
    }
}
