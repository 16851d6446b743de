using System.Collections.Generic;
using System.Threading.Tasks;
using SOLLALIO.Framework;
using SOLLALIO.Framework.Data;
using SOLLALIO.Galileo.BLL.Utility;
using SOLLALIO.Galileo.Data.Security;
using EBLL = SOLLALIO.Galileo.Entity.Security;

namespace SOLLALIO.Galileo.BLL.Security
{
    /// <summary>
    /// Extends a <see cref="BusinessObjectCollectionBase{UserComponentRole, SOLLALIO.Galileo.Entity.Security.UserComponentRole}"/> collection.
    /// </summary>
    public class UserComponentRoleCollection : BusinessObjectCollectionBase<UserComponentRole, EBLL.UserComponentRole>
    {
        /// <summary>
        /// Get <see cref="UserComponentRoleDataRepository"/> associated with collection.
        /// </summary>
        private UserComponentRoleDataRepository userComponentRoleDataRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserComponentRoleCollection"/> class.
        /// </summary>
        public UserComponentRoleCollection() : this(new UserComponentRoleDataRepository(ApplicationDataContextFactoryProvider.GetFactory())) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserComponentRoleCollection"/> class.
        /// </summary>
        /// <param name="repository"><see cref="UserComponentRoleDataRepository"/> used to initialize the <see cref="UserComponentRoleDataRepository"/> property.</param>
        public UserComponentRoleCollection(UserComponentRoleDataRepository repository)
            : base(repository)
        {
            // Kept in a typed field because the existence checks need GetAll with a predicate on
            // this repository type.
            this.userComponentRoleDataRepository = repository;
        }

        /// <summary>
        /// Determine if the exact object associated with parameters exists in the database.
        /// </summary>
        /// <param name="userId">ID of the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.</param>
        /// <param name="roleId">ID of the <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object.</param>
        /// <param name="componentType">The type of <see cref="SecurableComponentType"/> object.</param>
        /// <returns>
        /// True if the exact object exists, otherwise false.
        /// </returns>
        public bool UserComponentRoleExists(int userId, int roleId, SecurableComponentType componentType)
        {
            // Getting the record allows us to use the data cache vs. querying the database again.
            return this.userComponentRoleDataRepository.GetAll(ucr => ucr.UserId == userId
                && ucr.RoleId == roleId
                && ucr.ComponentType == (int)componentType).Count > 0;
        }

        /// <summary>
        /// Determine if the exact object associated with parameters exists in the database.
        /// </summary>
        /// <param name="user"><see cref="SOLLALIO.Galileo.BLL.Security.User"/> object to be checked.</param>
        /// <param name="role"><see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object to be checked.</param>
        /// <param name="componentType">The type of <see cref="SecurableComponentType"/> object.</param>
        /// <returns>
        /// True if the exact object exists, otherwise false.
        /// </returns>
        public bool UserComponentRoleExists(User user, Role role, SecurableComponentType componentType)
        {
            // user and role are dereferenced directly, so passing null for either throws a
            // NullReferenceException rather than an ArgumentNullException.
            return this.UserComponentRoleExists(user.Id, role.Id, componentType);
        }

        /// <summary>
        /// Determine if the exact object associated with parameters exists in the database.
        /// </summary>
        /// <param name="userId">ID of the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.</param>
        /// <param name="roleId">ID of the <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object.</param>
        /// <param name="componentType">The type of <see cref="SecurableComponentType"/> object.</param>
        /// <param name="componentId">ID of the component of the <see cref="SOLLALIO.Galileo.BLL.Security.UserComponentRole"/> object.</param>
        /// <returns>
        /// True if the exact object exists, otherwise false.
        /// </returns>
        public bool UserComponentRoleExists(int userId, int roleId, SecurableComponentType componentType, int componentId)
        {
            // Getting the record allows us to use the data cache vs. querying the database again.
            return this.userComponentRoleDataRepository.GetAll(ucr => ucr.UserId == userId
                && ucr.RoleId == roleId
                && ucr.ComponentType == (int)componentType
                && ucr.ComponentId == componentId).Count > 0;
        }

        /// <summary>
        /// Determine if the exact object associated with parameters exists in the database.
        /// </summary>
        /// <param name="user"><see cref="SOLLALIO.Galileo.BLL.Security.User"/> object to be checked.</param>
        /// <param name="role"><see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object to be checked.</param>
        /// <param name="componentType">The type of <see cref="SecurableComponentType"/> object.</param>
        /// <param name="componentId">ID of the component of the <see cref="SOLLALIO.Galileo.BLL.Security.UserComponentRole"/> object.</param>
        /// <returns>
        /// True if the exact object exists, otherwise false.
        /// </returns>
        public bool UserComponentRoleExists(User user, Role role, SecurableComponentType componentType, int componentId)
        {
            // As with the three-argument overload, a null user or role fails on the Id access.
            return this.UserComponentRoleExists(user.Id, role.Id, componentType, componentId);
        }

        /// <summary>
        /// Determine if the exact object associated with parameters exists in the database.
        /// </summary>
        /// <param name="userId">ID of the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.</param>
        /// <param name="roleId">ID of the <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object.</param>
        /// <param name="componentType">The type of <see cref="SecurableComponentType"/> object.</param>
        /// <param name="componentCode">Code of the component of the <see cref="SOLLALIO.Galileo.BLL.Security.UserComponentRole"/> object.</param>
        /// <returns>
        /// True if the exact object exists, otherwise false.
        /// </returns>
        public bool UserComponentRoleExists(int userId, int roleId, SecurableComponentType componentType, string componentCode)
        {
            // Getting the record allows us to use the data cache vs. querying the database again.
            return this.userComponentRoleDataRepository.GetAll(ucr => ucr.UserId == userId
                && ucr.RoleId == roleId
                && ucr.ComponentType == (int)componentType
                && ucr.ComponentCode == componentCode).Count > 0;
        }

        /// <summary>
        /// Determine if the exact object associated with parameters exists in the database.
        /// </summary>
        /// <param name="user"><see cref="SOLLALIO.Galileo.BLL.Security.User"/> object to be checked.</param>
        /// <param name="role"><see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object to be checked.</param>
        /// <param name="componentType">The type of <see cref="SecurableComponentType"/> object.</param>
        /// <param name="componentCode">Code of the component of the <see cref="SOLLALIO.Galileo.BLL.Security.UserComponentRole"/> object.</param>
        /// <returns>
        /// True if the exact object exists, otherwise false.
        /// </returns>
        public bool UserComponentRoleExists(User user, Role role, SecurableComponentType componentType, string componentCode)
        {
            // As with the other object overloads, a null user or role fails on the Id access.
            return this.UserComponentRoleExists(user.Id, role.Id, componentType, componentCode);
        }

        /// <summary>
        /// Determine if the exact object associated with parameters exists in the database.
        /// </summary>
        /// <param name="userId">ID of the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.</param>
        /// <param name="roleId">ID of the <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object.</param>
        /// <param name="componentType">The type of <see cref="SecurableComponentType"/> object.</param>
        /// <returns>
        /// True if the exact object exists, otherwise false.
        /// </returns>
        public Task<bool> UserComponentRoleExistsAsync(int userId, int roleId, SecurableComponentType componentType)
        {
            // Async wrappers run the synchronous check on a pool thread and return its result
            // unchanged.
            return Task.Run(() =>
            {
                return UserComponentRoleExists(userId, roleId, componentType);
            });
        }

        /// <summary>
        /// Determine if the exact object associated with parameters exists in the database.
        /// </summary>
        /// <param name="user"><see cref="SOLLALIO.Galileo.BLL.Security.User"/> object to be checked.</param>
        /// <param name="role"><see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object to be checked.</param>
        /// <param name="componentType">The type of <see cref="SecurableComponentType"/> object.</param>
        /// <returns>
        /// True if the exact object exists, otherwise false.
        /// </returns>
        public Task<bool> UserComponentRoleExistsAsync(User user, Role role, SecurableComponentType componentType)
        {
            // A null user or role surfaces as a faulted task, not as an exception at the call
            // site.
            return Task.Run(() =>
            {
                return UserComponentRoleExists(user, role, componentType);
            });
        }

        /// <summary>
        /// Determine if the exact object associated with parameters exists in the database.
        /// </summary>
        /// <param name="userId">ID of the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.</param>
        /// <param name="roleId">ID of the <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object.</param>
        /// <param name="componentType">The type of <see cref="SecurableComponentType"/> object.</param>
        /// <param name="componentId">ID of the component of the <see cref="SOLLALIO.Galileo.BLL.Security.UserComponentRole"/> object.</param>
        /// <returns>
        /// True if the exact object exists, otherwise false.
        /// </returns>
        public Task<bool> UserComponentRoleExistsAsync(int userId, int roleId, SecurableComponentType componentType, int componentId)
        {
            // Pool-thread wrapper around the component id check; the result is the same as the
            // synchronous call.
            return Task.Run(() =>
            {
                return UserComponentRoleExists(userId, roleId, componentType, componentId);
            });
        }

        /// <summary>
        /// Determine if the exact object associated with parameters exists in the database.
        /// </summary>
        /// <param name="user"><see cref="SOLLALIO.Galileo.BLL.Security.User"/> object to be checked.</param>
        /// <param name="role"><see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object to be checked.</param>
        /// <param name="componentType">The type of <see cref="SecurableComponentType"/> object.</param>
        /// <param name="componentId">ID of the component of the <see cref="SOLLALIO.Galileo.BLL.Security.UserComponentRole"/> object.</param>
        /// <returns>
        /// True if the exact object exists, otherwise false.
        /// </returns>
        public Task<bool> UserComponentRoleExistsAsync(User user, Role role, SecurableComponentType componentType, int componentId)
        {
            // Calls the id overload directly; a null user or role faults the returned task.
            return Task.Run(() =>
            {
                return UserComponentRoleExists(user.Id, role.Id, componentType, componentId);
            });
        }

        /// <summary>
        /// Determine if the exact object associated with parameters exists in the database.
        /// </summary>
        /// <param name="userId">ID of the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.</param>
        /// <param name="roleId">ID of the <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object.</param>
        /// <param name="componentType">The type of <see cref="SecurableComponentType"/> object.</param>
        /// <param name="componentCode">Code of the component of the <see cref="SOLLALIO.Galileo.BLL.Security.UserComponentRole"/> object.</param>
        /// <returns>
        /// True if the exact object exists, otherwise false.
        /// </returns>
        public Task<bool> UserComponentRoleExistsAsync(int userId, int roleId, SecurableComponentType componentType, string componentCode)
        {
            // Pool-thread wrapper around the component code check; matching uses the same string
            // equality as the predicate.
            return Task.Run(() =>
            {
                return UserComponentRoleExists(userId, roleId, componentType, componentCode);
            });
        }

        /// <summary>
        /// Determine if the exact object associated with parameters exists in the database.
        /// </summary>
        /// <param name="user"><see cref="SOLLALIO.Galileo.BLL.Security.User"/> object to be checked.</param>
        /// <param name="role"><see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object to be checked.</param>
        /// <param name="componentType">The type of <see cref="SecurableComponentType"/> object.</param>
        /// <param name="componentCode">Code of the component of the <see cref="SOLLALIO.Galileo.BLL.Security.UserComponentRole"/> object.</param>
        /// <returns>
        /// True if the exact object exists, otherwise false.
        /// </returns>
        public Task<bool> UserComponentRoleExistsAsync(User user, Role role, SecurableComponentType componentType, string componentCode)
        {
            // Calls the id overload directly; a null user or role faults the returned task.
            return Task.Run(() =>
            {
                return UserComponentRoleExists(user.Id, role.Id, componentType, componentCode);
            });
        }

        /// <summary>
        /// Apply the models to the objects in the collection via BusinessObjectCollectionBase.ProcessResults method.
        /// </summary>
        /// <param name="models">Collection of <see cref="EBLL.UserComponentRole"/> entities.</param>
        /// <remarks>
        /// This method is only exposed internally (by design) to be used by all DataRepository classes in this project.
        /// </remarks>
        internal void ApplyModels(ICollection<EBLL.UserComponentRole> models)
        {
            // ProcessResults in the base class turns each entity into a wrapped business object
            // for this collection.
            this.ProcessResults(models);
        }
    }
}
