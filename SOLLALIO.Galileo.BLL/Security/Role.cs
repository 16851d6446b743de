using SOLLALIO.Framework.Data;
using SOLLALIO.Framework.Validation;
using SOLLALIO.Galileo.Data.Security;
using SOLLALIO.Galileo.BLL.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SOLLALIO.Galileo.BLL.Security
{
    /// <summary>
    /// Represents a role object in the Security layer data hierarchy.
    /// </summary>
    public class Role : BusinessObjectBase<Entity.Security.Role>
    {
        #region Members

        /// <summary>
        /// Kept with its concrete type because the role-specific calls (GetByName, AddUser,
        /// AddPermission and the rest) live on RoleDataRepository and not on the base repository.
        /// </summary>
        private RoleDataRepository roleDataRepository;

        #endregion

        #region Constructors

        /// <summary>
        /// The default constructor for creating a new Role instance.
        /// </summary>
        /// <remarks>
        /// To improve testability, this constructor should not contain any implementation code.  Please add any initialization code to the constructor 
        /// that accepts a data repository as a parameter instead (found below), passing this implementation instance of IDataRepository to it using the 
        /// 'this' keyword within this constructor.  The 'this' keyword evaluates to the actual implementation instance, and you can then use it as you would 
        /// any IDataRepository parameter.
        /// </remarks>
        public Role() :
            this(new RoleDataRepository(ApplicationDataContextFactoryProvider.GetFactory())) { }


        /// <summary>
        /// A custom constructor that explicitly calls the constructor for the base type passing in both the data model and an implementation instance of 
        /// IDataRepository.  Note that the IDataRepository parameter makes a great test seam for mocking out the lower data layers and allowing you to test 
        /// the implementation of your BLL objects without the overhead of the data layer or its dependencies.
        /// </summary>
        /// <param name="repository">Implementation instance of IDataRepository.</param>
        public Role(RoleDataRepository repository)
            : base(new Entity.Security.Role(), repository)
        {
            // The same instance goes to the base and to this field, so base saves and the
            // role-specific calls share one data context.
            this.roleDataRepository = repository;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Model Identifier field of the model object being wrapped by this business object.
        /// </summary>
        public string AuthenticationProviderIdentifier
        {
            get
            {
                return this._modelBase.AuthenticationProviderIdentifier;
            }
            set
            {
                // A change is raised only when the value differs, so assigning the current value
                // again raises no NotifyPropertyChanged.
                if (this._modelBase.AuthenticationProviderIdentifier != value)
                {
                    this._modelBase.AuthenticationProviderIdentifier = value;
                    this.NotifyPropertyChanged("AuthenticationProviderIdentifier");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Model Secret field of the model object being wrapped by this business object.
        /// </summary>
        public string AuthenticationProviderSecret
        {
            get
            {
                return this._modelBase.AuthenticationProviderSecret;
            }
            set
            {
                if (this._modelBase.AuthenticationProviderSecret != value)
                {
                    this._modelBase.AuthenticationProviderSecret = value;
                    this.NotifyPropertyChanged("AuthenticationProviderSecret");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Model AuthenticationProviderType field of the model object being wrapped by this business object.
        /// </summary>
        public SOLLALIO.Galileo.BLL.Security.AuthenticationProviderType AuthenticationProviderType
        {
            get
            {
                // The model stores the type as an int. A C# cast to an enum does not validate, so
                // a stored number with no matching member still comes back as an
                // AuthenticationProviderType value.
                return (AuthenticationProviderType)this._modelBase.AuthenticationProviderType;
            }
            set
            {
                // The enum is compared by its int value, so setting the member that maps to the
                // stored number raises no change.
                if (this._modelBase.AuthenticationProviderType != (int)value)
                {
                    this._modelBase.AuthenticationProviderType = (int)value;
                    this.NotifyPropertyChanged("AuthenticationProviderType");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Model ComponentType field of the model object being wrapped by this business object.
        /// </summary>
        public SOLLALIO.Galileo.BLL.Security.SecurableComponentType ComponentType
        {
            get
            {
                // The int is cast to SecurableComponentType without a range check, the same way as
                // AuthenticationProviderType.
                return (SecurableComponentType)this._modelBase.ComponentType;
            }
            set
            {
                if (this._modelBase.ComponentType != (int)value)
                {
                    this._modelBase.ComponentType = (int)value;
                    this.NotifyPropertyChanged("ComponentType");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Model Description field of the model object being wrapped by this business object.
        /// </summary>
        public string Description
        {
            get
            {
                return this._modelBase.Description;
            }
            set
            {
                if (this._modelBase.Description != value)
                {
                    this._modelBase.Description = value;
                    this.NotifyPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Model IsAdmin field of the model object being wrapped by this business object.
        /// </summary>
        public bool IsAdmin
        {
            get
            {
                return this._modelBase.IsAdmin;
            }
            set
            {
                if (this._modelBase.IsAdmin != value)
                {
                    this._modelBase.IsAdmin = value;
                    this.NotifyPropertyChanged("IsAdmin");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Model IsComponentRole field of the model object being wrapped by this business object.
        /// </summary>
        public bool IsComponentRole
        {
            get
            {
                return this._modelBase.IsComponentRole;
            }
            set
            {
                if (this._modelBase.IsComponentRole != value)
                {
                    this._modelBase.IsComponentRole = value;
                    this.NotifyPropertyChanged("IsComponentRole");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Model Name field of the model object being wrapped by this business object.
        /// </summary>
        public string Name
        {
            get
            {
                return this._modelBase.Name;
            }
            set
            {
                if (this._modelBase.Name != value)
                {
                    this._modelBase.Name = value;
                    this.NotifyPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets the raw underlying model instance wrapped by this business object.  Can be used as a parameter to methods 
        /// on the business objects that need access to this model instance, or if mapping is needed to an external entity, such as 
        /// a view model.  Use with caution, though, as internal data has the potential to become mutable.
        /// </summary>
        internal Entity.Security.Role ModelBase
        {
            get
            {
                return this._modelBase;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Provides the subclass handler for the RecordBeforeSave event raised by the base.
        /// </summary>
        /// <param name="sender">Reference to the Object raising the event.</param>
        /// <param name="e">Event arguments.</param>
        protected override void RecordBeforeSaveHandler(object sender, EventArgs e)
        {
            // Runs before every save, including the saves that the add, remove and clear methods
            // start, so the audit fields are updated on each of them.
            ModelBaseAuditHelper.HandleModelBaseBeforeSave(this._modelBase);
        }


        /// <summary>
        /// Provides the subclass handler for the RecordSaved event raised by the base.
        /// </summary>
        /// <param name="sender">Reference to the Object raising the event.</param>
        /// <param name="e">Event arguments.</param>
        protected override void RecordSavedHandler(object sender, EventArgs e)
        {
            //No-op
        }

        /// <summary>
        /// Gets privledges tied to role.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, bool> GetRolePrivileges()
        {
            // All five keys are always present, whatever the role grants, so
            // ToWebSafeRolePermission can index them without a KeyNotFoundException.
            Dictionary<string, bool> privileges = new Dictionary<string, bool> { { "CanCreate", false }, { "CanRead", false }, { "CanEdit", false }, { "CanDelete", false }, { "CanSubmit", false } };
            // An admin role gets every right without its permissions being read, so an admin with
            // no permissions still reports all five as true.
            if (this.IsAdmin)
            {
                privileges["CanCreate"] = true;
                privileges["CanRead"] = true;
                privileges["CanEdit"] = true;
                privileges["CanDelete"] = true;
                privileges["CanSubmit"] = true;
            }
            else
            {
                // The result is the union of the flags over all permissions. If one permission has
                // Read and another has Create|Edit, then CanRead, CanCreate and CanEdit are true
                // and CanDelete and CanSubmit stay false. A role with no permissions reports all
                // five as false.
                foreach (Permission p in GetPermissions())
                {
                    if ((p.Privileges & PrivilegeOptions.Create) != 0)
                    {
                        privileges["CanCreate"] = true;
                    }
                    if ((p.Privileges & PrivilegeOptions.Read) != 0)
                    {
                        privileges["CanRead"] = true;
                    }
                    if ((p.Privileges & PrivilegeOptions.Edit) != 0)
                    {
                        privileges["CanEdit"] = true;
                    }
                    if ((p.Privileges & PrivilegeOptions.Submit) != 0)
                    {
                        privileges["CanSubmit"] = true;
                    }
                    if ((p.Privileges & PrivilegeOptions.Delete) != 0)
                    {
                        privileges["CanDelete"] = true;
                    }
                }
            }

            return privileges;
        }



        /// <summary>
        /// Returns a collection of validation RuleViolation instances for the state of this object model instance.  If the instance is valid, it 
        /// should return an empty collection.
        /// </summary>
        /// <returns>Collection of validation RuleViolation instances.</returns>
        public override IEnumerable<RuleViolation> GetRuleViolations()
        {
            // Name is the only rule. An instance with a valid name yields an empty sequence.
            if (!NonEmptyStringValidator.IsValid(Name))
            {
                yield return new RuleViolation(RuleViolationLevel.Validation, "Name is required.", "Name", "A valid and non-blank role name is " +
                    "required.");
            }
        }


        /// <summary>
        /// Loads the role model instance from the underlying data layer that matches
        /// the supplied role name.
        /// </summary>
        /// <param name="roleName">Name of the role to be loaded.</param>
        public void LoadByName(string roleName)
        {
            // An empty name is rejected the same way as null, with an ArgumentNullException.
            if (String.IsNullOrEmpty(roleName))
            {
                throw new ArgumentNullException("roleName");
            }

            // The loaded model replaces the current one, so edits not yet saved on the old model
            // are dropped from this instance.
            this._modelBase = roleDataRepository.GetByName(roleName);

            if (this._modelBase == null)
            {
                // A missing role throws instead of leaving _modelBase null, so the property
                // getters never run against a null model after a load.
                throw new SOLLALIO.Framework.RecordNotFoundException(roleName);
            }

            // A freshly loaded model matches the store, so it starts clean.
            this._isDirty = false;
        }

        /// <summary>
        /// Asynchronously loads the role model instance that matches the supplied role name
        /// using the LoadByName() method.
        /// </summary>
        /// <returns></returns>
        public Task LoadByNameAsync(string roleName)
        {
            // The work runs on a thread-pool thread. Exceptions from LoadByName surface only when
            // the returned task is awaited or observed.
            return Task.Run(() =>
            {
                LoadByName(roleName);
            });
        }

        /// <summary>
        /// Adds a user into this role.
        /// </summary>
        /// <param name="user">User object to add to role.</param>
        public void AddUser(User user)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            // This overload links the two model instances. The int overload links by ids instead.
            roleDataRepository.AddUser(this._modelBase, user.ModelBase);

            // Every membership change sets the dirty flag and saves at once, so each call is a
            // separate save and nothing waits for a later Save.
            this._isDirty = true;
            this.Save();
        }

        /// <summary>
        /// Adds a user into this role.
        /// </summary>
        /// <param name="userId">User ID of user to be added.</param>
        public void AddUser(int userId)
        {
            // Ids must be positive, so zero and negative values are rejected before the repository
            // is called.
            if (userId <= 0)
                throw new ArgumentOutOfRangeException("userId");

            roleDataRepository.AddUser(this.Id, userId);

            this._isDirty = true;
            this.Save();
        }

        /// <summary>
        /// Adds a user into this role, asynchronously.
        /// </summary>
        /// <param name="user">User object to add to role.</param>
        /// <returns></returns>
        public Task AddUserAsync(User user)
        {
            return Task.Run(() =>
            {
                AddUser(user);
            });
        }

        /// <summary>
        /// Clears all user roles.
        /// </summary>
        public void ClearUsers()
        {
            // ModelBase returns the same _modelBase reference that the other overloads pass.
            roleDataRepository.ClearUsers(this.ModelBase);

            this._isDirty = true;
            this.Save();
        }

        /// <summary>
        /// Clears all user roles asynchronously.
        /// </summary>
        /// <returns></returns>
        public Task ClearUsersAsync()
        {
            return Task.Run(() =>
            {
                ClearUsers();
            });
        }

        /// <summary>
        /// Gets the a collection of users in the current role.
        /// </summary>
        /// <returns></returns>
        public UserCollection GetUsers()
        {
            UserCollection collection = new UserCollection();
            // Built from the Users already on the loaded model. It does not query again, so it
            // reflects whatever that model holds now.
            collection.ApplyModels(this._modelBase.Users);

            return collection;
        }

        /// <summary>
        /// Gets the a collection of users in the current role asynchronously.
        /// </summary>
        /// <returns></returns>
        public Task<UserCollection> GetUsersAsync()
        {
            return Task.Run<UserCollection>(() =>
            {
                return GetUsers();
            });
        }

        /// <summary>
        /// Checks to see if a user is in the current role.
        /// </summary>
        /// <param name="user">User object to check.</param>
        /// <returns>True if user is in the current role; otherwise, false.</returns>
        public bool IsRoleUser(User user)
        {
            // The user's Id goes through the same positive-id check as the int overload.
            return IsRoleUser(user.Id);
        }

        /// <summary>
        /// Checks to see if a user is in the current role.
        /// </summary>
        /// <param name="userId">User ID of the user to check.</param>
        /// <returns>True if user is in the current role; otherwise, false.</returns>
        public bool IsRoleUser(int userId)
        {
            // Zero and negative ids throw instead of returning false.
            if (userId <= 0)
                throw new ArgumentOutOfRangeException("userId");

            //Check to see if user exists in this role
            IEnumerable<User> isUser = GetUsers().Where<User>(u => u.Id == userId);

            // Linear scan over the in-memory users. Duplicate entries with the same Id still give
            // true.
            if (isUser.Any<User>())
                return true;
            else
                return false;
        }

        /// <summary>
        /// Checks to see if a user is in the current role asynchronously.
        /// </summary>
        /// <param name="user">User object to check.</param>
        /// <returns>True if user is in the current role; otherwise, false.</returns>
        public Task<bool> IsRoleUserAsync(User user)
        {
            return IsRoleUserAsync(user.Id);
        }

        /// <summary>
        /// Checks to see if a user is in the current role asynchronously.
        /// </summary>
        /// <param name="userId">User ID of the user to check.</param>
        /// <returns>True if user is in the current role; otherwise, false.</returns>
        public Task<bool> IsRoleUserAsync(int userId)
        {
            return Task.Run<bool>(() =>
            {
                return IsRoleUser(userId);
            });
        }

        /// <summary>
        /// Removes a user form the current role.
        /// </summary>
        /// <param name="user">User object to remove from the current role.</param>
        public void RemoveUser(User user)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            roleDataRepository.RemoveUser(this._modelBase, user.ModelBase);

            this._isDirty = true;
            this.Save();
        }

        /// <summary>
        /// Removes a user form the current role.
        /// </summary>
        /// <param name="userId">User Id of user to remove from the current role.</param>
        public void RemoveUser(int userId)
        {
            if (userId <= 0)
                throw new ArgumentOutOfRangeException("userId");

            roleDataRepository.RemoveUser(this.Id, userId);

            this._isDirty = true;
            this.Save();
        }

        /// <summary>
        /// Removes a user form the current role asynchronously.
        /// </summary>
        /// <param name="user">User object to remove from the current role.</param>
        /// <returns></returns>
        public Task RemoveUserAsync(User user)
        {
            return Task.Run(() =>
            {
                RemoveUser(user);
            });
        }

        /// <summary>
        /// Removes a user form the current role asynchronously.
        /// </summary>
        /// <param name="userId">User Id of user to remove from the current role.</param>
        /// <returns></returns>
        public Task RemoveUserAsync(int userId)
        {
            return Task.Run(() =>
            {
                RemoveUser(userId);
            });
        }

        /// <summary>
        /// Adds a permission into this role.
        /// </summary>
        /// <param name="permission">Permission object to add to role.</param>
        public void AddPermission(Permission permission)
        {
            if (permission == null)
                throw new ArgumentNullException("permission");

            // The permission is linked by model. The int overload links by id.
            roleDataRepository.AddPermission(this._modelBase, permission.ModelBase);

            this._isDirty = true;
            this.Save();
        }

        /// <summary>
        /// Adds a permission into this role.
        /// </summary>
        /// <param name="permissionId">Permission Id of the permission to be added.</param>
        public void AddPermission(int permissionId)
        {
            // Only positive permission ids are accepted.
            if (permissionId <= 0)
                throw new ArgumentOutOfRangeException("permissionId");

            roleDataRepository.AddPermission(this.Id, permissionId);

            this._isDirty = true;
            this.Save();
        }

        /// <summary>
        /// Adds a permission into this role asynchronously.
        /// </summary>
        /// <param name="permission">Permission object to add to role.</param>
        /// <returns></returns>
        public Task AddPermissionAsync(Permission permission)
        {
            return Task.Run(() =>
            {
                AddPermission(permission);
            });
        }

        /// <summary>
        /// Adds a permission into this role asynchronously.
        /// </summary>
        /// <param name="permissionId">Permission Id of the permission to be added.</param>
        /// <returns></returns>
        public Task AddPermissionAsync(int permissionId)
        {
            return Task.Run(() =>
            {
                AddPermission(permissionId);
            });
        }

        /// <summary>
        /// Removes all permissions from this role.
        /// </summary>
        public void ClearPermissions()
        {
            // Removes every permission link and then saves, so after this call GetRolePrivileges
            // reports all false unless the role is an admin.
            roleDataRepository.ClearPermissions(this._modelBase);

            this._isDirty = true;
            this.Save();
        }

        /// <summary>
        /// Removes all permissions from this role asynchronously.
        /// </summary>
        /// <returns></returns>
        public Task ClearPermissionsAsync()
        {
            return Task.Run(() =>
            {
                ClearPermissions();
            });
        }

        /// <summary>
        /// Gets the a collection of permissions in the current role.
        /// </summary>
        /// <returns></returns>
        public PermissionCollection GetPermissions()
        {
            PermissionCollection collection = new PermissionCollection();
            // Read from the model's Permissions collection without a new query. GetRolePrivileges
            // and IsRolePermission both depend on this.
            collection.ApplyModels(this._modelBase.Permissions);

            return collection;
        }

        /// <summary>
        /// Gets the a collection of permissions in the current role asynchronously.
        /// </summary>
        /// <returns></returns>
        public Task<PermissionCollection> GetPermissionsAsync()
        {
            return Task.Run<PermissionCollection>(() =>
            {
                return GetPermissions();
            });
        }

        /// <summary>
        /// Checks to see if a permission is in the current role.
        /// </summary>
        /// <param name="permission">Permission object to check.</param>
        /// <returns>True if permission is in the current role; otherwise, false.</returns>
        public bool IsRolePermission(Permission permission)
        {
            return IsRolePermission(permission.Id);
        }

        /// <summary>
        /// Checks to see if a permission is in the current role.
        /// </summary>
        /// <param name="permissionId">Permission Id of the permission to check.</param>
        /// <returns>True if permission is in the current role; otherwise, false.</returns>
        public bool IsRolePermission(int permissionId)
        {
            // Zero and negative ids throw instead of returning false.
            if (permissionId <= 0)
                throw new ArgumentOutOfRangeException("permissionId");

            //Check to see if permission exists in this role
            IEnumerable<Permission> isPermission = GetPermissions().Where<Permission>(p => p.Id == permissionId);

            // Any permission with a matching Id counts, duplicates included.
            if (isPermission.Any<Permission>())
                return true;
            else
                return false;
        }

        /// <summary>
        /// Checks to see if a permission is in the current role asynchronously.
        /// </summary>
        /// <param name="permission">Permission object to check.</param>
        /// <returns>True if permission is in the current role; otherwise, false.</returns>
        public Task<bool> IsRolePermissionAsync(Permission permission)
        {
            return IsRolePermissionAsync(permission.Id);
        }

        /// <summary>
        /// Checks to see if a permission is in the current role asynchronously.
        /// </summary>
        /// <param name="permissionId">Permission Id of the permission to check.</param>
        /// <returns>True if permission is in the current role; otherwise, false.</returns>
        public Task<bool> IsRolePermissionAsync(int permissionId)
        {
            return Task.Run<bool>(() =>
            {
                return IsRolePermission(permissionId);
            });
        }

        /// <summary>
        /// Removes a permission form the current role.
        /// </summary>
        /// <param name="permission">Permission object to remove from the current role.</param>
        public void RemovePermission(Permission permission)
        {
            if (permission == null)
                throw new ArgumentNullException("permission");

            // Removes the link between the two model instances and then saves.
            roleDataRepository.RemovePermission(this._modelBase, permission.ModelBase);

            this._isDirty = true;
            this.Save();
        }

        /// <summary>
        /// Removes a permission form the current role.
        /// </summary>
        /// <param name="permissionId">Permission Id of permission to remove from the current role.</param>
        public void RemovePermission(int permissionId)
        {
            if (permissionId <= 0)
                throw new ArgumentOutOfRangeException("permissionId");

            roleDataRepository.RemovePermission(this.Id, permissionId);

            this._isDirty = true;
            this.Save();
        }

        /// <summary>
        /// Removes a permission form the current role asynchronously.
        /// </summary>
        /// <param name="permission">Permission object to remove from the current role.</param>
        /// <returns></returns>
        public Task RemovePermissionAsync(Permission permission)
        {
            return Task.Run(() =>
            {
                RemovePermission(permission);
            });
        }

        /// <summary>
        /// Creates a web safe representation of the name and privileges of the role wrapped by this business object.
        /// </summary>
        /// <returns>Web safe representation of the role's privileges.</returns>
        public WebSafeRolePermissions ToWebSafeRolePermission()
        {
            // The 'final' Role we will return
            WebSafeRolePermissions newWebSafeRolePermissions = new WebSafeRolePermissions();

            // Set Role properties
            Dictionary<string, bool> rolePrivileges = GetRolePrivileges();
            // The keys read here must match those that GetRolePrivileges fills, or the indexer
            // throws.
            newWebSafeRolePermissions.Name = this.Name;
            newWebSafeRolePermissions.CanCreate = rolePrivileges["CanCreate"];
            newWebSafeRolePermissions.CanRead = rolePrivileges["CanRead"];
            newWebSafeRolePermissions.CanEdit = rolePrivileges["CanEdit"];
            newWebSafeRolePermissions.CanDelete = rolePrivileges["CanDelete"];
            newWebSafeRolePermissions.CanSubmit = rolePrivileges["CanSubmit"];



            // Return the newly created WebSafe object
            return newWebSafeRolePermissions;
        }

        /// <summary>
        /// Internal helper method for applying a raw model instance instance to this business instance.  The method is internal since it is 
        /// primarily used by the RoleCollection type, and is used to pass references to model instances loaded when holding collections 
        /// of roles without opening and closing another connection to the data store, or revisting the loading strategy using eager or lazy loading. 
        /// Internal use only - this exposes the model instance polymorphically and should be used with caution at design time.
        /// </summary>
        /// <param name="model">SOLLALIO.Galileo.Entity.Security.Role model instance to apply onto this business type instance.</param>
        internal void ApplyModel(Entity.Security.Role model)
        {
            // The caller's model reference is kept as is, so the collection and this object share
            // the one instance. It is treated as clean because it came straight from the store.
            this._modelBase = model;
            this._isDirty = false;
        }

        #endregion
    }
}
