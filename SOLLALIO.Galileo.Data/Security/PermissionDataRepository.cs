using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using SOLLALIO.Framework.Extensions;
using SOLLALIO.Framework.Data;
using SOLLALIO.Galileo.Entity.Security;

namespace SOLLALIO.Galileo.Data.Security
{
    /// <summary>
    /// Provides access to permissions and their assigned roles.
    /// </summary>
    public class PermissionDataRepository : DataRepositoryBase<Permission>
    {
        #region Private Fields

        /// <summary>
        /// Held as the concrete factory so each write method can open its own ApplicationDataContext.
        /// </summary>
        private readonly ApplicationDataContextFactory _applicationContextFactory;

        #endregion Private Fields

        #region Constructor(s)

        /// <summary>
        /// Initializes the PermissionDataRepository with a given set of context factories.
        /// </summary>
        /// <param name="contextFactory">Set of resource context factories.</param>
        public PermissionDataRepository(ApplicationDataContextFactory contextFactory) : base(contextFactory)
        {
            _applicationContextFactory = contextFactory;
        }

        #endregion Constructor(s)

        #region Public Method(s)

        /// <summary>
        /// Gets a permission instance from the database.
        /// </summary>
        /// <param name="permissionName">
        /// Name of permission to retrieve.
        /// </param>
        /// <returns>
        /// Instance of the specified permssion from the database.
        /// </returns>
        public Permission GetByName(string permissionName)
        {
            if (string.IsNullOrEmpty(permissionName))
            {
                // Thrown for an empty name as well as null. The parameter name is passed as
                // "permissionname".
                throw new ArgumentNullException("permissionname");
            }

            // Matches a name case-insensitively using the current culture, so the result can vary
            // with thread culture.
            return Get(p => p.Name.Equals(permissionName, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Asynchronously gets a permission instance from the database.
        /// </summary>
        /// <param name="permissionName">
        /// Name of permission to retrieve.
        /// </param>
        /// <returns>
        /// Instance of the specified permssion from the database.
        /// </returns>
        public Task<Permission> GetByNameAsync(string permissionName)
        {
            return Task.Run(() => { return this.GetByName(permissionName); });
        }

        #endregion Public Method(s)

        #region Public Method(s) - Roles

        /// <summary>
        /// Adds the specified role to the given permission.
        /// </summary>
        /// <param name="permission">The permission to add the role to.</param>
        /// <param name="role">Role to add to the permission.</param>
        /// <exception cref="ArgumentException">Thrown if the specified role does not exist or could not be found.</exception>
        public void AddRole(Permission permission, Role role)
        {
            if (role == null)
            {
                throw new ArgumentNullException("role");
            }
            else if (permission == null)
            {
                throw new ArgumentNullException("permission");
            }
            else
            {
                // Only the ids are used. Changes to the passed objects are not saved, and their
                // Roles collections are not updated.
                AddRole(permission.Id, role.Id);
            }
        }

        /// <summary>
        /// Adds the specified role to the given permission.
        /// </summary>
        /// <param name="permissionId">The id of the permission to add the role to.</param>
        /// <param name="roleId">The id of the role to add the role with.</param>
        /// <exception cref="ArgumentException">Thrown if the specified role does not exist or could not be found.</exception>
        public void AddRole(int permissionId, int roleId)
        {
            // A fresh context is used so Permission and Role are tracked together. The
            // many-to-many link is saved only when both belong to the same context.
            using (ApplicationDataContext siteSecurityDataContext = _applicationContextFactory.CreateContext())
            {
                // QueryInclude applies the registered Roles include. Without it, Roles would be
                // unloaded because lazy loading has no proxies.
                Permission permission = QueryInclude(siteSecurityDataContext.Permissions).FirstOrDefault(p => p.Id == permissionId);
                Role role = siteSecurityDataContext.Roles.Find(roleId);

                // IsModelPopulated is called as an extension method, so a null entity from a
                // failed lookup still reaches this check.
                if (!permission.IsModelPopulated())
                {
                    throw new ArgumentException("Specified permission does not exist or could not be found.");
                }
                else if (!role.IsModelPopulated())
                {
                    throw new ArgumentException("Specified role does not exist or could not be found.");
                }
                else if (!permission.Roles.Contains(role))
                {
                    permission.Roles.Add(role);
                    siteSecurityDataContext.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Asynchronously adds the specified role to the given permission.
        /// </summary>
        /// <param name="permission">The permission to add the role to.</param>
        /// <param name="role">Role to add to the permission.</param>
        /// <exception cref="ArgumentException">Thrown if the specified role does not exist or could not be found.</exception>
        public Task AddRoleAsync(Permission permission, Role role)
        {
            return Task.Run(() => { this.AddRole(permission, role); });
        }

        /// <summary>
        /// Asynchronously adds the specified role to the given permission.
        /// </summary>
        /// <param name="permissionId">The id of the permission to add the role to.</param>
        /// <param name="roleId">The id of the role to add the role with.</param>
        /// <exception cref="ArgumentException">Thrown if the specified role does not exist or could not be found.</exception>
        public Task AddRoleAsync(int permissionId, int roleId)
        {
            return Task.Run(() => { this.AddRole(permissionId, roleId); });
        }

        /// <summary>
        /// Clears any assigned roles from the given permission.
        /// </summary>
        /// <param name="permission">The permission to clear the roles from.</param>
        /// <exception cref="ArgumentException">Thrown if the specified permission does not exist or could not be found.</exception>
        public void ClearRoles(Permission permission)
        {
            // A null permission throws NullReferenceException here, unlike the checks in AddRole
            // and RemoveRole.
            ClearRoles(permission.Id);
        }

        /// <summary>
        /// Clears any assigned roles from the given permission.
        /// </summary>
        /// <param name="permissionId">The id of the permission to clear the roles from.</param>
        /// <exception cref="ArgumentException">Thrown if the specified permission does not exist or could not be found.</exception>
        public void ClearRoles(int permissionId)
        {
            using (ApplicationDataContext siteSecurityDataContext = _applicationContextFactory.CreateContext())
            {
                // Roles must be loaded for Clear to remove the join rows; an unloaded collection
                // would clear nothing.
                Permission permission = QueryInclude(siteSecurityDataContext.Permissions).FirstOrDefault(p => p.Id == permissionId);

                if (!permission.IsModelPopulated())
                {
                    throw new ArgumentException("Specified permission does not exist or could not be found.");
                }

                permission.Roles.Clear();
                // Removes only the link rows; the Role entities themselves remain.
                siteSecurityDataContext.SaveChanges();
            }
        }

        /// <summary>
        /// Asynchronously clears any assigned roles from the given permission.
        /// </summary>
        /// <param name="permission">The permission to clear the roles from.</param>
        /// <exception cref="ArgumentException">Thrown if the specified permission does not exist or could not be found.</exception>
        public Task ClearRolesAsync(Permission permission)
        {
            return Task.Run(() => { this.ClearRoles(permission); });
        }

        /// <summary>
        /// Asynchronously clears any assigned roles from the given permission.
        /// </summary>
        /// <param name="permissionId">The id of the permission to clear the roles from.</param>
        /// <exception cref="ArgumentException">Thrown if the specified permission does not exist or could not be found.</exception>
        public Task ClearRolesAsync(int permissionId)
        {
            return Task.Run(() => { this.ClearRoles(permissionId); });
        }

        /// <summary>
        /// Gets the set of roles assigned to a given permission.
        /// </summary>
        /// <param name="permissionId">The id of the permission to get the roles from.</param>
        /// <returns>A set of roles assigned to the specified permission.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if permissionId is less than or equal to zero.</exception>
        /// <exception cref="ArgumentException">Thrown if the specified permission does not exist or could not be found.</exception>
        public ICollection<Role> GetRoles(int permissionId)
        {
            // Ids of zero or below are rejected before any query runs.
            if (permissionId <= 0)
            {
                throw new ArgumentOutOfRangeException("permissionId");
            }

            // Uses the base Get, which applies the registered includes, so Roles is loaded before
            // the context is gone.
            Permission permission = this.Get(r => r.Id == permissionId);

            if (!permission.IsModelPopulated())
            {
                throw new ArgumentException("Specified permission does not exist or could not be found.");
            }

            // The collection is detached from any context; changing it does not persist.
            return permission.Roles;
        }

        /// <summary>
        /// Gets the set of roles assigned to a given permission.
        /// </summary>
        /// <param name="permission">The permission to get the roles from.</param>
        /// <returns>A set of roles assigned to the specified permission.</returns>
        public ICollection<Role> GetRoles(Permission permission)
        {
            if (permission == null)
            {
                throw new ArgumentNullException("permission");
            }

            return GetRoles(permission.Id);
        }

        /// <summary>
        /// Asynchronously gets the set of roles assigned to a given permission.
        /// </summary>
        /// <param name="permissionId">The id of the permission to get the roles from.</param>
        /// <returns>A set of roles assigned to the specified permission.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if permissionId is less than or equal to zero.</exception>
        /// <exception cref="ArgumentException">Thrown if the specified permission does not exist or could not be found.</exception>
        public Task<ICollection<Role>> GetRolesAsync(int permissionId)
        {
            return Task.Run(() => { return this.GetRoles(permissionId); });
        }

        /// <summary>
        /// Asynchronously gets the set of roles assigned to a given permission.
        /// </summary>
        /// <param name="permission">The permission to get the roles from.</param>
        /// <returns>A set of roles assigned to the specified permission.</returns>
        public Task<ICollection<Role>> GetRolesAsync(Permission permission)
        {
            return Task.Run(() => { return this.GetRoles(permission); });
        }

        /// <summary>
        /// Removes the specified role from the given permission.
        /// </summary>
        /// <param name="permission">The permission to remove the role from.</param>
        /// <param name="role">Role to remove from the permission.</param>
        /// <exception cref="ArgumentException">Thrown if the specified role does not exist or could not be found.</exception>
        public void RemoveRole(Permission permission, Role role)
        {
            if (role == null)
            {
                throw new ArgumentNullException("role");
            }
            else if (permission == null)
            {
                throw new ArgumentNullException("permission");
            }
            else
            {
                RemoveRole(permission.Id, role.Id);
            }
        }

        /// <summary>
        /// Removes the specified role from the given permission.
        /// </summary>
        /// <param name="permissionId">The id of the permission to remove the role from.</param>
        /// <param name="roleId">The id of the role to be removed.</param>
        /// <exception cref="ArgumentException">Thrown if the specified role does not exist or could not be found.</exception>
        public void RemoveRole(int permissionId, int roleId)
        {
            using (ApplicationDataContext siteSecurityDataContext = _applicationContextFactory.CreateContext())
            {
                Permission permission = QueryInclude(siteSecurityDataContext.Permissions).FirstOrDefault(p => p.Id == permissionId);
                Role role = siteSecurityDataContext.Roles.Find(roleId);

                if (!permission.IsModelPopulated())
                {
                    throw new ArgumentException("Specified permission does not exist or could not be found.");
                }
                else if (!role.IsModelPopulated())
                {
                    throw new ArgumentException("Specified role does not exist or could not be found.");
                }
                else if (permission.Roles.Contains(role))
                {
                    permission.Roles.Remove(role);
                    siteSecurityDataContext.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Asynchronously removes the specified role from the given permission.
        /// </summary>
        /// <param name="permission">The permission to remove the role from.</param>
        /// <param name="role">Role to remove from the permission.</param>
        /// <exception cref="ArgumentException">Thrown if the specified role does not exist or could not be found.</exception>
        public Task RemoveRoleAsync(Permission permission, Role role)
        {
            return Task.Run(() => { this.RemoveRole(permission, role); });
        }

        /// <summary>
        /// Asynchronously removes the specified role from the given permission.
        /// </summary>
        /// <param name="permissionId">The id of the permission to remove the role from.</param>
        /// <param name="roleId">The id of the role to be removed.</param>
        /// <exception cref="ArgumentException">Thrown if the specified role does not exist or could not be found.</exception>
        public Task RemoveRoleAsync(int permissionId, int roleId)
        {
            return Task.Run(() => { this.RemoveRole(permissionId, roleId); });
        }
        #endregion Public Method(s) - Roles
        #region DataRepositoryBase<Permission> Overrides

        /// <summary>
        /// Registers included method expressions for the Permission data accessed using this repository.
        /// </summary>
        protected override void RegisterIncludes()
        {
            // Every query that goes through QueryInclude or the base methods loads Roles, which
            // the role methods rely on.
            _includes.Add(r => r.Roles);
        }

        #endregion DataRepositoryBase<Permission> Overrides
    }
}
