using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SOLLALIO.Framework.Data;
using SOLLALIO.Framework.Extensions;
using SOLLALIO.Galileo.Entity.Security;

namespace SOLLALIO.Galileo.Data.Security
{
    /// <summary>
    /// Handles data persistence of <see cref="User"/> objects.
    /// </summary>
    public class UserDataRepository : DataRepositoryBase<User>
    {
        #region Globals

        /// <summary>
        /// Kept alongside the base class's factory; the methods below create contexts through the
        /// base _contextFactory.
        /// </summary>
        private readonly ApplicationDataContextFactory _applicationContextFactory;

        #endregion Globals

        #region Constructors

        public UserDataRepository(ApplicationDataContextFactory contextFactory)
            : base(contextFactory)
        {
            this._applicationContextFactory = contextFactory;
        }

        #endregion

        #region Methods

        #region Get

        /// <summary>
        /// Gets user based on a unique provider identifier.
        /// </summary>
        /// <param name="providerIdentifier"></param>
        /// <returns></returns>
        public virtual User GetByProviderIdentifier(string providerIdentifier)
        {
            // An empty identifier also raises ArgumentNullException, not ArgumentException.
            if (string.IsNullOrEmpty(providerIdentifier))
                throw new ArgumentNullException("providerIdentifier");

            return this.Get(r => r.AuthenticationProviderIdentifier == providerIdentifier);
        }

        public virtual Task<User> GetByProviderIdentifierAsync(string providerIdentifier)
        {
            // Task.Run only moves the synchronous query to a thread-pool thread; the database call
            // itself is not asynchronous. The same holds for every Async wrapper in this class.
            return Task.Run(() => GetByProviderIdentifier(providerIdentifier));
        }

        /// <summary>
        /// Gets user based on <see cref="User.Username"/>.
        /// </summary>
        /// <param name="username">The username of the user.</param>
        /// <returns></returns>
        public virtual User GetByUserName(string username)
        {
            // Both null and empty usernames throw before any query runs.
            if (string.IsNullOrEmpty(username))
                throw new ArgumentNullException("username");

            return this.Get(r => r.Username == username);
        }

        public virtual Task<User> GetByUserNameAsync(string username)
        {
            return Task.Run(() => GetByUserName(username));
        }

        #endregion

        #region Component Roles

        /// <summary>
        /// Add component-scoped role to the specified user.
        /// </summary>
        /// <param name="user">The user to assign a per-component role.</param>
        /// <param name="role">The per-component role to add.</param>
        /// <param name="componentType">Type of component the user is assigned based ona certain area of function.</param>
        /// <param name="componentId">The unique identifier of the component.</param>
        /// <exception cref="ArgumentNullException">Thrown whenever user or role is undefined.</exception>
        /// <exception cref="ArgumentException">Thrown whenever component type is negative or component ID is not greater than 1.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user or role does not exist.</exception>
        public void AddComponentRole(User user, Role role, int componentType, int componentId)
        {
            if (role == null)
                throw new ArgumentNullException("role");

            if (user == null)
                throw new ArgumentNullException("user");

            // Zero is accepted as a component type here, while the code-based overload requires a
            // value greater than zero.
            if (componentType < 0)
                throw new ArgumentException("componentType");

            // Component ids start at 1; zero is reserved for rows scoped by code.
            if (componentId <= 0)
                throw new ArgumentException("componentId");

            this.AddComponentRole(user.Id, role.Id, componentType, componentId);
        }

        /// <summary>
        /// Add component-scoped role to the specified user.
        /// </summary>
        /// <param name="userId">The unique identifier of the user to add per-component role to.</param>
        /// <param name="roleId">The unique identifier of the per-component role to be added.</param>
        /// <param name="componentType">Type of component the user is assigned based ona certain area of function.</param>
        /// <param name="componentId">The unique identifier of the component.</param>
        public void AddComponentRole(int userId, int roleId, int componentType, int componentId)
        {
            // Each call creates and disposes its own context, so entities passed in from other
            // contexts are only used for their ids.
            using (ApplicationDataContext context = (ApplicationDataContext)this._contextFactory.CreateContext())
            {
                User user = this.QueryInclude(context.Users).FirstOrDefault(u => u.Id == userId);
                Role role = context.Roles.Find(roleId);

                if (!user.IsModelPopulated())
                    throw new InvalidOperationException("Specified user does not exist or could not be found.");

                if (!role.IsModelPopulated())
                    throw new InvalidOperationException("Specified role does not exist or could not be found.");

                // The lookup matches all four values, so adding the same assignment twice is a
                // no-op rather than a duplicate row.
                bool existing = context.ComponentRoles.FirstOrDefault(r => r.UserId == userId && r.RoleId == roleId && r.ComponentType == componentType && r.ComponentId == componentId).IsModelPopulated();
                if (existing)
                    return;

                // Rows scoped by id always store an empty ComponentCode. The code-based overload
                // stores ComponentId 0, so each row is identified by exactly one of the two
                // fields.
                UserComponentRole componentRole =
                    new UserComponentRole()
                    {
                        UserId = user.Id,
                        User = user,
                        RoleId = role.Id,
                        Role = role,
                        ComponentType = componentType,
                        ComponentId = componentId,
                        ComponentCode = String.Empty
                    };

                context.ComponentRoles.Add(componentRole);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Add component-scoped role to the specified user.
        /// </summary>
        /// <param name="user">The user to assign a per-component role.</param>
        /// <param name="role">The per-component role to add.</param>
        /// <param name="componentType">Type of component the user is assigned based ona certain area of function.</param>
        /// <param name="componentCode">The unique identifier of the component.</param>
        /// <exception cref="ArgumentNullException">Thrown whenever user or role is undefined.</exception>
        /// <exception cref="ArgumentException">Thrown whenever component type is not positive or component code is not provided.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user or role does not exist.</exception>
        public void AddComponentRole(User user, Role role, int componentType, string componentCode)
        {
            if (role == null)
                throw new ArgumentNullException("role");

            if (user == null)
                throw new ArgumentNullException("user");

            // Unlike the id-based overload, zero is rejected here.
            if (componentType <= 0)
                throw new ArgumentException("componentType");

            // Whitespace-only codes are rejected as well as null and empty ones.
            if (string.IsNullOrWhiteSpace(componentCode))
                throw new ArgumentException("Component Code cannot be blank.");

            this.AddComponentRole(user.Id, role.Id, componentType, componentCode);
        }

        /// <summary>
        /// Add component-scoped role to the specified user.
        /// </summary>
        /// <param name="userId">The unique identifier of the user to add per-component role to.</param>
        /// <param name="roleId">The unique identifier of the per-component role to be added.</param>
        /// <param name="componentType">Type of component the user is assigned based ona certain area of function.</param>
        /// <param name="componentCode">The unique identifier of the component.</param>
        public void AddComponentRole(int userId, int roleId, int componentType, string componentCode)
        {
            using (ApplicationDataContext context = (ApplicationDataContext)this._contextFactory.CreateContext())
            {
                User user = this.QueryInclude(context.Users).FirstOrDefault(u => u.Id == userId);
                Role role = context.Roles.Find(roleId);

                if (!user.IsModelPopulated())
                    throw new InvalidOperationException("Specified user does not exist or could not be found.");

                if (!role.IsModelPopulated())
                    throw new InvalidOperationException("Specified role does not exist or could not be found.");

                // The duplicate check compares ComponentCode as given, so its case and padding
                // must match what was stored.
                bool existing = context.ComponentRoles.FirstOrDefault(r => r.UserId == userId && r.RoleId == roleId && r.ComponentType == componentType && r.ComponentCode == componentCode).IsModelPopulated();
                if (existing)
                    return;

                UserComponentRole componentRole =
                    new UserComponentRole()
                    {
                        UserId = user.Id,
                        User = user,
                        RoleId = role.Id,
                        Role = role,
                        ComponentType = componentType,
                        ComponentId = 0,
                        ComponentCode = componentCode
                    };

                context.ComponentRoles.Add(componentRole);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Add component-scoped role to the specified user.
        /// </summary>
        /// <param name="user">The user to assign a per-component role.</param>
        /// <param name="role">The per-component role to add.</param>
        /// <param name="componentType">Type of component the user is assigned based ona certain area of function.</param>
        /// <param name="componentId">The unique identifier of the component.</param>
        /// <exception cref="ArgumentNullException">Thrown whenever user or role is undefined.</exception>
        /// <exception cref="ArgumentException">Thrown whenever component type is negative or component ID is not greater than 1.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user or role does not exist.</exception>
        public Task AddComponentRoleAsync(User user, Role role, int componentType, int componentId)
        {
            return Task.Run(() => AddComponentRole(user, role, componentType, componentId));
        }

        /// <summary>
        /// Add component-scoped role to the specified user.
        /// </summary>
        /// <param name="userId">The unique identifier of the user to add per-component role to.</param>
        /// <param name="roleId">The unique identifier of the per-component role to be added.</param>
        /// <param name="componentType">Type of component the user is assigned based ona certain area of function.</param>
        /// <param name="componentId">The unique identifier of the component.</param>
        public Task AddComponentRoleAsync(int userId, int roleId, int componentType, int componentId)
        {
            return Task.Run(() => AddComponentRole(userId, roleId, componentType, componentId));
        }

        /// <summary>
        /// Add component-scoped role to the specified user.
        /// </summary>
        /// <param name="user">The user to assign a per-component role.</param>
        /// <param name="role">The per-component role to add.</param>
        /// <param name="componentType">Type of component the user is assigned based ona certain area of function.</param>
        /// <param name="componentCode">The unique identifier of the component.</param>
        /// <exception cref="ArgumentNullException">Thrown whenever user or role is undefined.</exception>
        /// <exception cref="ArgumentException">Thrown whenever component type is not positive or component code is not provided.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user or role does not exist.</exception>
        public Task AddComponentRoleAsync(User user, Role role, int componentType, string componentCode)
        {
            return Task.Run(() => AddComponentRole(user, role, componentType, componentCode));
        }

        /// <summary>
        /// Add component-scoped role to the specified user.
        /// </summary>
        /// <param name="userId">The unique identifier of the user to add per-component role to.</param>
        /// <param name="roleId">The unique identifier of the per-component role to be added.</param>
        /// <param name="componentType">Type of component the user is assigned based ona certain area of function.</param>
        /// <param name="componentCode">The unique identifier of the component.</param>
        public Task AddComponentRoleAsync(int userId, int roleId, int componentType, string componentCode)
        {
            return Task.Run(() => AddComponentRole(userId, roleId, componentType, componentCode));
        }

        #endregion

        #region Roles

        /// <summary>
        /// Associates the specified to user the specified role. The user is determined by the specified <see cref="User.Id"/> and <see cref="Role.Id"/> properties.
        /// </summary>
        /// <param name="user">The user whose related role is to be associated.</param>
        /// <param name="role">The role to associate to the user.</param>
        /// <exception cref="ArgumentNullException">Thrown whenever user or role is undefined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user or role does not exist.</exception>
        public void AddRole(User user, Role role)
        {
            if (role == null)
                throw new ArgumentNullException("role");

            if (user == null)
                throw new ArgumentNullException("user");

            this.AddRole(user.Id, role.Id);
        }

        /// <summary>
        /// Associates the user identified by the given id with the role identified by the given id.
        /// </summary>
        /// <param name="userId">The unique identifier of the user in which to associate the specified role to.</param>
        /// <param name="roleId">The unique identifier of the role in which to associate to the specified user.</param>
        /// <exception cref="ArgumentException">Thrown whenever the specified user or role does not exist.</exception>
        public virtual void AddRole(int userId, int roleId)
        {
            using (ApplicationDataContext context = (ApplicationDataContext)this._contextFactory.CreateContext())
            {
                User user = this.QueryInclude(context.Users).FirstOrDefault(u => u.Id == userId);
                Role role = context.Roles.Find(roleId);

                // Both checks throw ArgumentException, even though the User/Role overload
                // documents InvalidOperationException.
                if (!user.IsModelPopulated())
                    throw new ArgumentException("Specified user does not exist or could not be found.");

                if (!role.IsModelPopulated())
                    throw new ArgumentException("Specified role does not exist or could not be found.");

                // Contains works on references. Find returns the instance already tracked by this
                // context, so a role already linked is detected and the add is skipped.
                if (!user.Roles.Contains(role))
                {
                    user.Roles.Add(role);
                    // Nothing is saved when the role was already assigned.
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Associates the specified to user the specified role. The user is determined by the specified <see cref="User.Id"/> and <see cref="Role.Id"/> properties.
        /// </summary>
        /// <param name="user">The user whose related role is to be associated.</param>
        /// <param name="role">The role to associate to the user.</param>
        /// <exception cref="ArgumentNullException">Thrown whenever user or role is undefined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user or role does not exist.</exception>
        public Task AddRoleAsync(User user, Role role)
        {
            return Task.Run(() => AddRole(user, role));
        }

        /// <summary>
        /// Associates the user identified by the given id with the role identified by the given id.
        /// </summary>
        /// <param name="userId">The unique identifier of the user in which to associate the specified role to.</param>
        /// <param name="roleId">The unique identifier of the role in which to associate to the specified user.</param>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user or role does not exist.</exception>
        public Task AddRoleAsync(int userId, int roleId)
        {
            return Task.Run(() => AddRole(userId, roleId));
        }

        #endregion

        #region Clear Methods

        /// <summary>
        /// Removes per-component roles from the specified user.
        /// </summary>
        /// <param name="user">The user whose related per-component roles is to be removed.</param>
        /// <exception cref="ArgumentNullException">Thrown whenever user is not defined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user does not exist.</exception>
        public void ClearComponentRoles(User user)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            this.ClearComponentRoles(user.Id);
        }

        /// <summary>
        /// Removes per-component roles from the specified user.
        /// </summary>
        /// <param name="userId">The unique identifier of the user whose per-component roles are to be removed.</param>
        /// <exception cref="ArgumentException">Thrown whenever the specified user does not exist.</exception>
        public void ClearComponentRoles(int userId)
        {
            using (ApplicationDataContext context = (ApplicationDataContext)this._contextFactory.CreateContext())
            {
                User user = this.QueryInclude(context.Users).FirstOrDefault(u => u.Id == userId);

                if (!user.IsModelPopulated())
                    throw new ArgumentException("Specified user does not exist or could not be found.");

                // The navigation collection is copied first, because removing entities from the
                // set changes user.ComponentRoles while it is being iterated.
                var componentRoles = user.ComponentRoles.ToArray();
                for (int i = 0; i < componentRoles.Length; i++)
                {
                    context.ComponentRoles.Remove(componentRoles[i]);
                }

                // SaveChanges runs even when the user has no component roles; in that case it
                // writes nothing.
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Removes per-component roles from the specified user.
        /// </summary>
        /// <param name="user">The user whose related per-component roles is to be removed.</param>
        /// <exception cref="ArgumentNullException">Thrown whenever user is not defined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user does not exist.</exception>
        public Task ClearComponentRolesAsync(User user)
        {
            return Task.Run(() => ClearComponentRoles(user));
        }

        /// <summary>
        /// Removes per-component roles from the specified user.
        /// </summary>
        /// <param name="userId">The unique identifier of the user whose per-component roles are to be removed.</param>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user or role does not exist.</exception>
        public Task ClearComponentRolesAsync(int userId)
        {
            return Task.Run(() => ClearComponentRoles(userId));
        }

        /// <summary>
        /// Removes all roles assigned to the user.
        /// </summary>
        /// <param name="user">The user whose roles are to be removed.</param>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user does not exist.</exception>
        public void ClearRoles(User user)
        {
            // The user argument is not null-checked before its Id is read.
            this.ClearRoles(user.Id);
        }

        /// <summary>
        /// Removes all roles assigned to the user.
        /// </summary>
        /// <param name="userId">The unique identifier of the user whose roles are to be deleted.</param>
        /// <exception cref="ArgumentException">Thrown whenever the specified user does not exist.</exception>
        public void ClearRoles(int userId)
        {
            using (ApplicationDataContext context = (ApplicationDataContext)this._contextFactory.CreateContext())
            {
                User user = this.QueryInclude(context.Users).FirstOrDefault(u => u.Id == userId);

                if (!user.IsModelPopulated())
                    throw new ArgumentException("Specified user does not exist or could not be found.");

                // Clear removes only the user-role links; the Role rows themselves are kept.
                user.Roles.Clear();
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Removes all roles assigned to the user.
        /// </summary>
        /// <param name="user">The user whose roles are to be removed.</param>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user does not exist.</exception>
        public Task ClearRolesAsync(User user)
        {
            return Task.Run(() => ClearRoles(user));
        }

        /// <summary>
        /// Removes all roles assigned to the user.
        /// </summary>
        /// <param name="userId">The unique identifier of the user whose roles are to be deleted.</param>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user or role does not exist.</exception>
        public Task ClearRolesAsync(int userId)
        {
            return Task.Run(() => ClearRoles(userId));
        }

        #endregion

        #region Get Methods

        /// <summary>
        /// Gets the per-component roles for the specified user with a component type.
        /// </summary>
        /// <param name="user">The user entity whose per-component roles are to be retrieved.</param>
        /// <returns><see cref="ICollection<T>"/> A collection of per-component role associated to a user specified. An empty collection if not roles were found.</returns>
        /// <exception cref="ArgumentNullException">Thrown whenever user is not defined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user does not exist.</exception>
        public ICollection<UserComponentRole> GetComponentRoles(User user)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            return GetComponentRoles(user.Id);
        }

        /// <summary>
        /// Gets the per-component roles for the specified user with a component type.
        /// </summary>
        /// <param name="userId">The unique identifier of the user whose per-component roles are to be retrieved.</param>
        /// <param name="componentType">The type of component.</param>
        /// <returns><see cref="ICollection<T>"/> A collection of per-component role associated to a user specified. An empty collection if not roles were found.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Thrown whenever user id is not positive.</exception>
        /// <exception cref="ArgumentException">Thrown whenever the specified user does not exist.</exception>
        public ICollection<UserComponentRole> GetComponentRoles(int userId, int componentType)
        {
            if (userId <= 0)
                throw new ArgumentOutOfRangeException("userId");

            // Get loads the includes registered below, so ComponentRoles is populated before
            // filtering.
            User user = this.Get(r => r.Id == userId);
            if (user == null)
                throw new ArgumentException("Specified user does not exist or could not be found.");

            // The filter runs in memory on the loaded collection, and the result is a new list.
            return user.ComponentRoles.Where(r => r.ComponentType == componentType).ToList();
        }

        /// <summary>
        /// Gets the per-component roles for the specified user with a component type.
        /// </summary>
        /// <param name="user">The user entity whose per-component roles are to be retrieved.</param>
        /// <param name="componentType">The type of component.</param>
        /// <returns><see cref="ICollection<T>"/> A collection of per-component role associated to a user specified. An empty collection if not roles were found.</returns>
        /// <exception cref="ArgumentNullException">Thrown whenever user is not defined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user does not exist.</exception>
        public ICollection<UserComponentRole> GetComponentRoles(User user, int componentType)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            return GetComponentRoles(user.Id, componentType);
        }

        /// <summary>
        /// Gets the per-component roles for the specified user.
        /// </summary>
        /// <param name="userId">The unique identifier of the user whose per-component roles are to be retrieved.</param>
        /// <returns><see cref="ICollection<T>"/> A collection of per-component role associated to a user specified. An empty collection if not roles were found.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Thrown whenever user id is not positive.</exception>
        /// <exception cref="ArgumentException">Thrown whenever the specified user does not exist.</exception>
        public ICollection<UserComponentRole> GetComponentRoles(int userId)
        {
            if (userId <= 0)
                throw new ArgumentOutOfRangeException("userId");

            User user = this.Get(r => r.Id == userId);
            if (user == null)
                throw new ArgumentException("Specified user does not exist or could not be found.");

            // Returns a copy, so changes made by the caller do not affect the entity.
            return user.ComponentRoles.ToList();
        }

        /// <summary>
        /// Gets the per-component roles for the specified user with a component type.
        /// </summary>
        /// <param name="user">The user entity whose per-component roles are to be retrieved.</param>
        /// <returns><see cref="ICollection<T>"/> A collection of per-component role associated to a user specified. An empty collection if not roles were found.</returns>
        /// <exception cref="ArgumentNullException">Thrown whenever user is not defined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user does not exist.</exception>
        public Task<ICollection<UserComponentRole>> GetComponentRolesAsync(User user)
        {
            return Task.Run(() => GetComponentRoles(user));
        }

        /// <summary>
        /// Gets the per-component roles for the specified user with a component type.
        /// </summary>
        /// <param name="userId">The unique identifier of the user whose per-component roles are to be retrieved.</param>
        /// <param name="componentType">The type of component.</param>
        /// <returns><see cref="ICollection<T>"/> A collection of per-component role associated to a user specified. An empty collection if not roles were found.</returns>
        /// <exception cref="ArgumentNullException">Thrown whenever user is not defined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user does not exist.</exception>
        public Task<ICollection<UserComponentRole>> GetComponentRolesAsync(int userId, int componentType)
        {
            return Task.Run(() => GetComponentRoles(userId, componentType));
        }

        /// <summary>
        /// Gets the per-component roles for the specified user with a component type.
        /// </summary>
        /// <param name="user">The user entity whose per-component roles are to be retrieved.</param>
        /// <param name="componentType">The type of component.</param>
        /// <returns><see cref="ICollection<T>"/> A collection of per-component role associated to a user specified. An empty collection if not roles were found.</returns>
        /// <exception cref="ArgumentNullException">Thrown whenever user is not defined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user does not exist.</exception>
        public Task<ICollection<UserComponentRole>> GetComponentRolesAsync(User user, int componentType)
        {
            return Task.Run(() => GetComponentRoles(user, componentType));
        }

        /// <summary>
        /// Gets the per-component roles for the specified user.
        /// </summary>
        /// <param name="userId">The unique identifier of the user whose per-component roles are to be retrieved.</param>
        /// <returns><see cref="ICollection<T>"/> A collection of per-component role associated to a user specified. An empty collection if not roles were found.</returns>
        /// <exception cref="ArgumentNullException">Thrown whenever user is not defined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user does not exist.</exception>
        public Task<ICollection<UserComponentRole>> GetComponentRolesAsync(int userId)
        {
            return Task.Run(() => GetComponentRoles(userId));
        }

        /// <summary>
        /// Retrieves the roles of a specified user.
        /// </summary>
        /// <param name="userId">The unique identifier of the user whose roles are to be retrieved.</param>
        /// <returns><see cref="ICollection<T>"/> A collection of roles associated to a user specified. An empty collection if not roles were found.</returns>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user does not exist.</exception>
        public ICollection<Role> GetRoles(int userId)
        {
            // Unlike GetComponentRoles, a missing user here throws InvalidOperationException.
            if (userId <= 0)
                throw new ArgumentOutOfRangeException("userId");

            User user = this.Get(r => r.Id == userId);
            if (user == null)
                throw new InvalidOperationException("Specified user does not exists or could not be found.");

            // Returns the entity's own collection, not a copy.
            return user.Roles;
        }

        /// <summary>
        /// Retrieves the roles of a specified user.
        /// </summary>
        /// <param name="user">The user whose linked roles are to be retrieved.</param>
        /// <returns><see cref="ICollection<T>"/> A collection of roles associated to a user specified. An empty collection if not roles were found.</returns>
        /// <exception cref="ArgumentNullException">Thrown whenever user is undefined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user does not exist.</exception>
        public ICollection<Role> GetRoles(User user)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            return GetRoles(user.Id);
        }

        /// <summary>
        /// Retrieves the roles of a specified user.
        /// </summary>
        /// <param name="userId">The unique identifier of the user whose roles are to be retrieved.</param>
        /// <returns><see cref="ICollection<T>"/> A collection of roles associated to a user specified. An empty collection if not roles were found.</returns>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user does not exist.</exception>
        public Task<ICollection<Role>> GetRolesAsync(int userId)
        {
            return Task.Run(() => GetRoles(userId));
        }

        /// <summary>
        /// Retrieves the roles of a specified user.
        /// </summary>
        /// <param name="user">The user whose linked roles are to be retrieved.</param>
        /// <returns><see cref="ICollection<T>"/> A collection of roles associated to a user specified. An empty collection if not roles were found.</returns>
        /// <exception cref="ArgumentNullException">Thrown whenever user is undefined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user does not exist.</exception>
        public Task<ICollection<Role>> GetRolesAsync(User user)
        {
            return Task.Run(() => GetRoles(user));
        }

        #endregion

        #region Remove Methods

        /// <summary>
        /// Removes the association to a specified per-component role to a certain user.
        /// </summary>
        /// <param name="user">The user in which to revoke the association of the role to.</param>
        /// <param name="role">The per-component role to remove from the user.</param>
        /// <param name="componentType">Type of component the user is assigned based ona certain area of function.</param>
        /// <param name="componentId">The unique identifier of the component.</param>
        /// <exception cref="ArgumentNullException">Thrown whenever user or role is undefined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user or role does not exist.</exception>
        public void RemoveComponentRole(User user, Role role, int componentType, int componentId)
        {
            if (role == null)
                throw new ArgumentNullException("role");

            if (user == null)
                throw new ArgumentNullException("user");

            if (componentType < 0)
                throw new ArgumentException("componentType");

            if (componentId <= 0)
                throw new ArgumentException("componentId.");

            this.RemoveComponentRole(user.Id, role.Id, componentType, componentId);
        }

        /// <summary>
        /// Removes the association to a specified per-component role to a certain user.
        /// </summary>
        /// <param name="userId">The unique identifier of the user in which to revoke the association of the role to.</param>
        /// <param name="roleId">The unique identifier of the role to remove from the user.</param>
        /// <param name="componentType">Type of component the user is assigned based ona certain area of function.</param>
        /// <param name="componentId">The unique identifier of the component.</param>
        public void RemoveComponentRole(int userId, int roleId, int componentType, int componentId)
        {
            using (ApplicationDataContext context = (ApplicationDataContext)this._contextFactory.CreateContext())
            {
                User user = this.QueryInclude(context.Users).FirstOrDefault(u => u.Id == userId);
                Role role = context.Roles.Find(roleId);
                // Matches on all four values, the same key the add method uses for its duplicate
                // check.
                UserComponentRole componentRole = context.ComponentRoles.FirstOrDefault(r => r.UserId == userId && r.RoleId == roleId && r.ComponentType == componentType && r.ComponentId == componentId);

                // Removing an assignment that does not exist returns quietly.
                if (!componentRole.IsModelPopulated())
                    return;

                // The component role is removed only when it is in this user's loaded collection.
                if (user.ComponentRoles.Contains(componentRole))
                {
                    context.ComponentRoles.Remove(componentRole);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Removes the association to a specified per-component role to a certain user.
        /// </summary>
        /// <param name="user">The user in which to revoke the association of the role to.</param>
        /// <param name="role">The per-component role to remove from the user.</param>
        /// <param name="componentType">Type of component the user is assigned based ona certain area of function.</param>
        /// <param name="componentCode">The unique identifier of the component.</param>
        /// <exception cref="ArgumentNullException">Thrown whenever user or role is undefined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user or role does not exist.</exception>
        public void RemoveComponentRole(User user, Role role, int componentType, string componentCode)
        {
            if (role == null)
                throw new ArgumentNullException("role");

            if (user == null)
                throw new ArgumentNullException("user");

            if (componentType < 0)
                throw new ArgumentException("componentType");

            // Null, empty and whitespace-only codes are rejected before the lookup.
            if (string.IsNullOrWhiteSpace(componentCode))
                throw new ArgumentException("componentCode");

            this.RemoveComponentRole(user.Id, role.Id, componentType, componentCode);
        }

        /// <summary>
        /// Removes the association to a specified per-component role to a certain user.
        /// </summary>
        /// <param name="userId">The unique identifier of the user in which to revoke the association of the role to.</param>
        /// <param name="roleId">The unique identifier of the role to remove from the user.</param>
        /// <param name="componentType">Type of component the user is assigned based ona certain area of function.</param>
        /// <param name="componentCode">The unique identifier of the component.</param>
        public void RemoveComponentRole(int userId, int roleId, int componentType, string componentCode)
        {
            using (ApplicationDataContext context = (ApplicationDataContext)this._contextFactory.CreateContext())
            {
                User user = this.QueryInclude(context.Users).FirstOrDefault(u => u.Id == userId);
                Role role = context.Roles.Find(roleId);
                // Code-based lookup; ComponentId is not compared here.
                UserComponentRole componentRole = context.ComponentRoles.FirstOrDefault(r => r.UserId == userId && r.RoleId == roleId && r.ComponentType == componentType && r.ComponentCode == componentCode);

                if (!componentRole.IsModelPopulated())
                    return;

                if (user.ComponentRoles.Contains(componentRole))
                {
                    context.ComponentRoles.Remove(componentRole);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Removes the association to a specified per-component role to a certain user.
        /// </summary>
        /// <param name="user">The user in which to revoke the association of the role to.</param>
        /// <param name="role">The per-component role to remove from the user.</param>
        /// <param name="componentType">Type of component the user is assigned based ona certain area of function.</param>
        /// <param name="componentId">The unique identifier of the component.</param>
        /// <exception cref="ArgumentNullException">Thrown whenever user or role is undefined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user or role does not exist.</exception>
        public Task RemoveComponentRoleAsync(User user, Role role, int componentType, int componentId)
        {
            return Task.Run(() => RemoveComponentRole(user, role, componentType, componentId));
        }

        public Task RemoveComponentRoleAsync(int userId, int roleId, int componentType, int componentId)
        {
            return Task.Run(() => RemoveComponentRole(userId, roleId, componentType, componentId));
        }

        /// <summary>
        /// Removes the association to a specified per-component role to a certain user.
        /// </summary>
        /// <param name="user">The user in which to revoke the association of the role to.</param>
        /// <param name="role">The per-component role to remove from the user.</param>
        /// <param name="componentType">Type of component the user is assigned based ona certain area of function.</param>
        /// <param name="componentCode">The unique identifier of the component.</param>
        /// <exception cref="ArgumentNullException">Thrown whenever user or role is undefined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user or role does not exist.</exception>
        public Task RemoveComponentRoleAsync(User user, Role role, int componentType, string componentCode)
        {
            return Task.Run(() => RemoveComponentRole(user, role, componentType, componentCode));
        }

        public Task RemoveComponentRoleAsync(int userId, int roleId, int componentType, string componentCode)
        {
            return Task.Run(() => RemoveComponentRole(userId, roleId, componentType, componentCode));
        }

        /// <summary>
        /// Removes the association to a specified role to a certain user.
        /// </summary>
        /// <param name="user">The user in which to revoke the association of the role to.</param>
        /// <param name="role">The role to remove from the user.</param>
        /// <exception cref="ArgumentNullException">Thrown whenever user or role is undefined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user or role does not exist.</exception>
        public void RemoveRole(User user, Role role)
        {
            if (role == null)
                throw new ArgumentNullException("role");

            if (user == null)
                throw new ArgumentNullException("user");

            this.RemoveRole(user.Id, role.Id);
        }

        /// <summary>
        /// Removes the association to a specified role to a certain user.
        /// </summary>
        /// <param name="user">The user in which to revoke the association of the role to.</param>
        /// <param name="role">The role to remove from the user.</param>
        /// <exception cref="ArgumentNullException">Thrown whenever user or role is undefined.</exception>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user or role does not exist.</exception>
        public Task RemoveRoleAsync(User user, Role role)
        {
            return Task.Run(() => RemoveRole(user, role));
        }

        /// <summary>
        /// Removes the association to a specified role to a certain user.
        /// </summary>
        /// <param name="userId">The unique identifier of the user in which to revoke the association of the role to.</param>
        /// <param name="roleId">The unique identifier of the role to remove from the user.</param>
        /// <exception cref="ArgumentException">Thrown whenever the specified user or role does not exist.</exception>
        public void RemoveRole(int userId, int roleId)
        {
            using (ApplicationDataContext context = (ApplicationDataContext)this._contextFactory.CreateContext())
            {
                User user = this.QueryInclude(context.Users).FirstOrDefault(u => u.Id == userId);
                Role role = context.Roles.Find(roleId);

                if (!user.IsModelPopulated())
                    throw new ArgumentException("Specified user does not exist or could not be found.");

                if (!role.IsModelPopulated())
                    throw new ArgumentException("Specified role does not exist or could not be found.");

                // No error when the user does not have the role; the call just writes nothing.
                if (user.Roles.Contains(role))
                {
                    user.Roles.Remove(role);
                    context.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Removes the association to a specified role to a certain user.
        /// </summary>
        /// <param name="userId">The unique identifier of the user in which to revoke the association of the role to.</param>
        /// <param name="roleId">The unique identifier of the role to remove from the user.</param>
        /// <exception cref="InvalidOperationException">Thrown whenever the specified user or role does not exist.</exception>
        public Task RemoveRoleAsync(int userId, int roleId)
        {
            return Task.Run(() => RemoveRole(userId, roleId));
        }

        #endregion

        #endregion

        #region Abstract Implementation

        protected override void RegisterIncludes()
        {
            // Eager includes make roles and their permissions available after the context that
            // loaded the user is disposed.
            this._includes.Add(r => r.Roles.Select(p => p.Permissions));
            // Component roles carry their Role and its Permissions as well, so permission checks
            // need no further query.
            this._includes.Add(r => r.ComponentRoles.Select(s => s.Role).Select(p => p.Permissions));
        }

        #endregion
    }
}
