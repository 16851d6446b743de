using SOLLALIO.Framework.Data;
using SOLLALIO.Galileo.Data.Security;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SOLLALIO.Galileo.BLL.Security
{
    /// <summary>
    /// Represents a collection of SOLLALIO.Galileo.BLL.Security.Role buisness type instances in the SOLLALIO.Galileo.BLL.Security layer data hierarchy.
    /// </summary>
    public class RoleCollection : BusinessObjectCollectionBase<Role, Entity.Security.Role>
    {
        #region Members

        /// <summary>
        /// Kept typed so role-specific repository calls need no cast.
        /// </summary>
        private RoleDataRepository roleDataRepository;

        #endregion

        #region Constructors

        /// <summary>
		/// The default constructor for creating a new Role Collection instance.
		/// </summary>
		/// <remarks>
		/// To improve testability, this constructor should not contain any implementation code.  Please add any initialization code to the constructor 
		/// that accepts a data repository as a parameter instead (found below), passing this implementation instance of IDataRepository to it using the 
		/// 'this' keyword within this constructor.  The 'this' keyword evaluates to the actual implementation instance, and you can then use it as you would 
		/// any IDataRepository parameter.
		/// </remarks>
		public RoleCollection() :
            this(new RoleDataRepository(ApplicationDataContextFactoryProvider.GetFactory())) { }


        /// <summary>
        /// A custom constructor that explicitly calls the constructor for the base type passing in an implementation instance of 
        /// IDataRepository.  Note that the IDataRepository parameter makes a great test seam for mocking out the lower data layers and allowing you to test 
        /// the implementation of your BLL objects without the overhead of the data layer or its dependencies.
        /// </summary>
        /// <param name="repository">Implementation instance of IDataRepository.</param>
        public RoleCollection(RoleDataRepository repository) :
            base(repository)
        {
            // The same repository backs the base collection and this field.
            this.roleDataRepository = repository;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks to see if the supplied role name exists in the system.
        /// </summary>
        /// <param name="roleName">Role name string to check.</param>
        /// <returns>True if role name already exists; otherwise, false.</returns>
        public bool RoleNameExists(string roleName)
        {
            //Before we can call out custom exists method on the repository, we first have to cast it back to its actual implementation type.
            RoleDataRepository repo = this._repository as RoleDataRepository;
            // RoleNameExists reads the base _repository instead of the typed field, so it fails
            // with an InvalidOperationException if the base holds any other repository type.
            if (repo == null)
                throw new InvalidOperationException("Unable to cast generic repository to a strongly typed RoleDataRepository  instance.");

            //Now, we can call our Exists method in the repository.
            Entity.Security.Role role = repo.GetByName(roleName);
            // A role that comes back with Id 0 counts as not existing, as does a null result. Only
            // a stored role with a nonzero Id returns true.
            if (role != null && role.Id != 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Checks to see if the supplied role name exists in the system, asynchronously.
        /// </summary>
        /// <param name="roleName">Role name string to check.</param>
        /// <returns>True if role name already exists; otherwise, false.</returns>
        public Task<bool> RoleNameExistsAsync(string roleName)
        {
            // Runs on the thread pool. Exceptions surface when the task is awaited.
            return Task.Run<bool>(() =>
            {
                return this.RoleNameExists(roleName);
            });
        }
        /// <summary>
        /// Internal helper method for applying a collection of raw model instance instances to this collection.  
        /// The method is internal since it unit test and for other calls within this library.
        /// Internal use only - this exposes the model instances polymorphically and should be used with caution at design time.
        /// </summary>
        /// <param name="models">Collection of SOLLALIO.Galileo.Entity.Security.Role instances to apply on to this collection.</param>
        internal void ApplyModels(ICollection<Entity.Security.Role> models)
        {
            // The base ProcessResults wraps each model in a Role business object.
            this.ProcessResults(models);
        }
        #endregion
    }
}
