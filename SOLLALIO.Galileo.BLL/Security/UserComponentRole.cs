using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SOLLALIO.Framework;
using SOLLALIO.Framework.Data;
using SOLLALIO.Framework.Validation;
using SOLLALIO.Galileo.BLL.Utility;
using SOLLALIO.Galileo.Data.Security;
using EBLL = SOLLALIO.Galileo.Entity.Security;

namespace SOLLALIO.Galileo.BLL.Security
{
    /// <summary>
    /// Extends the <see cref="BusinessObjectBase{EBLL.UserComponentRole}"/> class to wrap the <see cref="EBLL.UserComponentRole"/> entity.
    /// </summary>
    public class UserComponentRole : BusinessObjectBase<EBLL.UserComponentRole>
    {
        /// <summary>
        /// Get <see cref="UserComponentRoleDataRepository"/> associated with entity.
        /// </summary>
        private UserComponentRoleDataRepository userComponentRoleDataRepository;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserComponentRole"/> class.
        /// </summary>
        public UserComponentRole() : this(new UserComponentRoleDataRepository(ApplicationDataContextFactoryProvider.GetFactory())) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserComponentRole"/> class.
        /// </summary>
        /// <param name="repository"><see cref="UserComponentRoleDataRepository"/> used to initialize the <see cref="UserComponentRoleDataRepository"/> property.</param>
        public UserComponentRole(UserComponentRoleDataRepository repository)
            : base(new EBLL.UserComponentRole(), repository)
        {
            // The repository is kept in a typed field alongside the base class because SetRole and
            // SetUser call repository methods that exist only on UserComponentRoleDataRepository.
            this.userComponentRoleDataRepository = repository;
        }

        /// <summary>
        /// Gets or sets the component for which the <see cref="User"/> will have the <see cref="Role"/> (Component Code).
        /// </summary>
        public string ComponentCode
        {
            get { return _modelBase.ComponentCode; }
            set
            {
                // The setter only raises a change notification when the value really differs, so
                // assigning the same code leaves the object clean.
                if (_modelBase.ComponentCode != value)
                {
                    _modelBase.ComponentCode = value;
                    NotifyPropertyChanged("ComponentCode");
                }
            }
        }

        /// <summary>
        /// Gets or sets the component for which the <see cref="User"/> will have the <see cref="Role"/> (Component ID).
        /// </summary>
        public Int32 ComponentId
        {
            get { return _modelBase.ComponentId; }
            set
            {
                if (_modelBase.ComponentId != value)
                {
                    _modelBase.ComponentId = value;
                    NotifyPropertyChanged("ComponentId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of <see cref="SecurableComponentType"/> for which the <see cref="User"/> will have the <see cref="Role"/>.
        /// </summary>
        public SecurableComponentType ComponentType
        {
            // ComponentType is stored as an int on the entity and cast to the enum here, so a
            // stored number with no matching enum member still comes back as that raw number.
            get { return (SecurableComponentType)_modelBase.ComponentType; }
            set
            {
                // The comparison is done on the int form so that the entity's stored value and the
                // enum stay in step.
                if (_modelBase.ComponentType != (int)value)
                {
                    _modelBase.ComponentType = (int)value;
                    NotifyPropertyChanged("ComponentType");
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> ID associated with the <see cref="User"/>.
        /// </summary>
        public int RoleId
        {
            get { return _modelBase.RoleId; }
            set
            {
                if (_modelBase.RoleId != value)
                {
                    _modelBase.RoleId = value;
                    NotifyPropertyChanged("RoleId");
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> ID associated with the <see cref="Role"/>.
        /// </summary>
        public int UserId
        {
            get { return _modelBase.UserId; }
            set
            {
                if (_modelBase.UserId != value)
                {
                    _modelBase.UserId = value;
                    NotifyPropertyChanged("UserId");
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="EBLL.UserComponentRole"/> instance of this <see cref="UserComponentRole"/> object.
        /// </summary>
        internal EBLL.UserComponentRole ModelBase
        {
            get { return _modelBase; }
        }

        /// <summary>
        /// Method that wraps the BusinessObjectBase.RecordBeforeSaveHandler method to fill in all ModelBase objects with the current user.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">Event arguments.</param>
        protected override void RecordBeforeSaveHandler(object sender, EventArgs e)
        {
            // Audit fields on the entity are filled just before every save, so they need no
            // separate setting by callers of SetRole or SetUser.
            ModelBaseAuditHelper.HandleModelBaseBeforeSave(_modelBase);
        }

        /// <summary>
        /// Method that wraps the BusinessObjectBase.RecordSavedHandler method that executes after the save transaction has completed.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">Event arguments.</param>
        protected override void RecordSavedHandler(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Gets the <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object.
        /// </summary>
        /// <returns>The <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object.</returns>
        public Role GetRole()
        {
            var role = new Role();
            // The role is built from the entity's navigation property, so the result reflects
            // whatever Role the loaded model carries at this moment.
            role.ApplyModel(_modelBase.Role);
            return role;
        }

        /// <summary>
        /// Gets the <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object.
        /// </summary>
        /// <returns>The <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object.</returns>
        public Task<Role> GetRoleAsync()
        {
            // Task.Run only moves the synchronous call onto a pool thread; it adds no concurrency
            // control around _modelBase.
            return Task.Run(() =>
            {
                return GetRole();
            });
        }

        /// <summary>
        /// Method for returning a result for a rule against this object.
        /// </summary>
        /// <returns>Empty collection, rules defined at database.</returns>
        public override IEnumerable<RuleViolation> GetRuleViolations()
        {
            // No rules are checked in code, so validation failures surface only when the database
            // rejects the save.
            yield break;
        }

        /// <summary>
        /// Gets the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.
        /// </summary>
        /// <returns>The <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.</returns>
        public User GetUser()
        {
            var user = new User();
            // Like GetRole, this wraps the loaded navigation property and does not query the user
            // again.
            user.ApplyModel(_modelBase.User);
            return user;
        }

        /// <summary>
        /// Gets the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.
        /// </summary>
        /// <returns>The <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.</returns>
        public Task<User> GetUserAsync()
        {
            return Task.Run(() =>
            {
                return GetUser();
            });
        }

        /// <summary>
        /// Sets the associated <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> parameter the <see cref="SOLLALIO.Galileo.BLL.Security.User"/>.
        /// </summary>
        /// <param name="role">The <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> value to be set.</param>
        public void SetRole(Role role)
        {
            // Validate role value.
            if (role == null)
                throw new ArgumentNullException("role");

            // Call the main SetRole method with ID.
            this.SetRole(role.Id);
        }

        /// <summary>
        /// Sets the associated <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> parameter the <see cref="SOLLALIO.Galileo.BLL.Security.User"/>.
        /// </summary>
        /// <param name="roleId">The <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> identifier to be set.</param>
        public void SetRole(int roleId)
        {
            // Ids of zero or below are rejected before any repository call, so an unsaved or
            // default role never reaches the database.
            if (roleId <= 0)
                throw new ArgumentOutOfRangeException("roleId");

            // Set the value.
            userComponentRoleDataRepository.SetRole(_modelBase.Id, roleId);

            // Reload the underlying model from the database.
            _modelBase = userComponentRoleDataRepository.Get(_modelBase.Id);

            // Updated the IsDirty flag.
            _isDirty = true;

            // Save the changes.
            this.Save();
        }

        /// <summary>
        /// Sets the associated <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> parameter the <see cref="SOLLALIO.Galileo.BLL.Security.User"/>.
        /// </summary>
        /// <param name="role">The <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> value to be set.</param>
        public Task SetRoleAsync(Role role)
        {
            return Task.Run(() =>
            {
                SetRole(role);
            });
        }

        /// <summary>
        /// Sets the associated <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> parameter the <see cref="SOLLALIO.Galileo.BLL.Security.User"/>.
        /// </summary>
        /// <param name="roleId">The <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> identifier to be set.</param>
        public Task SetRoleAsync(int roleId)
        {
            return Task.Run(() =>
            {
                SetRole(roleId);
            });
        }

        /// <summary>
        /// Sets the associated <see cref="SOLLALIO.Galileo.BLL.Security.User"/> parameter the <see cref="SOLLALIO.Galileo.BLL.Security.Role"/>.
        /// </summary>
        /// <param name="user">The <see cref="SOLLALIO.Galileo.BLL.Security.User"/> value to be set.</param>
        public void SetUser(User user)
        {
            // Validate user value.
            if (user == null)
                throw new ArgumentNullException("user");

            // Call the main SetUser method with ID.
            this.SetUser(user.Id);
        }

        /// <summary>
        /// Sets the associated <see cref="SOLLALIO.Galileo.BLL.Security.User"/> parameter the <see cref="SOLLALIO.Galileo.BLL.Security.Role"/>.
        /// </summary>
        /// <param name="userId">The <see cref="SOLLALIO.Galileo.BLL.Security.User"/> identifier to be set.</param>
        public void SetUser(int userId)
        {
            // Same guard as SetRole: zero and negative ids are rejected before the repository is
            // touched.
            if (userId <= 0)
                throw new ArgumentOutOfRangeException("userId");

            // Set the value.
            userComponentRoleDataRepository.SetUser(_modelBase.Id, userId);

            // Reload the underlying model from the database.
            _modelBase = userComponentRoleDataRepository.Get(_modelBase.Id);

            // Updated the IsDirty flag.
            _isDirty = true;

            // Save the changes.
            this.Save();
        }

        /// <summary>
        /// Sets the associated <see cref="SOLLALIO.Galileo.BLL.Security.User"/> parameter the <see cref="SOLLALIO.Galileo.BLL.Security.Role"/>.
        /// </summary>
        /// <param name="user">The <see cref="SOLLALIO.Galileo.BLL.Security.User"/> value to be set.</param>
        public Task SetUserAsync(User user)
        {
            return Task.Run(() =>
            {
                SetUser(user);
            });
        }

        /// <summary>
        /// Sets the associated <see cref="SOLLALIO.Galileo.BLL.Security.User"/> parameter the <see cref="SOLLALIO.Galileo.BLL.Security.Role"/>.
        /// </summary>
        /// <param name="userId">The <see cref="SOLLALIO.Galileo.BLL.Security.User"/> identifier to be set.</param>
        public Task SetUserAsync(int userId)
        {
            return Task.Run(() =>
            {
                SetUser(userId);
            });
        }

        /// <summary>
        /// Returns this user role as a web safe object.
        /// </summary>
        /// <returns>The web safe user role object.</returns>
        public WebSafeRolePermissions ToWebSafeRolePermission()
        {
            // Permissions come from the role as loaded through GetRole, so they follow the current
            // model rather than a fresh query.
            return GetRole().ToWebSafeRolePermission();
        }

        /// <summary>
        /// Map the <paramref name="model"/> entity object to a <see cref="UserComponentRole"/> object property.
        /// </summary>
        /// <param name="model"><see cref="EBLL.UserComponentRole"/> object to be mapped.</param>
        /// <remarks>
        /// This method is only exposed internally (by design) to be used by all DataRepository classes in this project.
        /// </remarks>
        internal void ApplyModel(EBLL.UserComponentRole model)
        {
            // The entity is taken as given and marked clean, so applying a model never triggers a
            // save by itself.
            _modelBase = model;
            _isDirty = false;
        }
    }
}
