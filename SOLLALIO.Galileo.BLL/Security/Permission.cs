/*
 * Wraps a permission entity as an editable business object: property setters write through to the
 * entity and raise change notifications, and validation requires a name. Role links are managed
 * through PermissionDataRepository. Each add, remove or clear of roles writes the link through the
 * repository and then saves the object at once, and before each save the entity's audit fields are
 * stamped. Each Async method runs its synchronous twin on the thread pool via Task.Run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SOLLALIO.Framework;
using SOLLALIO.Framework.Data;
using SOLLALIO.Framework.Validation;
using SOLLALIO.Galileo.BLL.Utility;
using SOLLALIO.Galileo.Data.Security;

namespace SOLLALIO.Galileo.BLL.Security
{
    public class Permission : BusinessObjectBase<Entity.Security.Permission>
    {
        /// <summary>
        /// Held with its concrete type so that GetByName and the role-link calls can be reached
        /// alongside the base class's repository.
        /// </summary>
        private PermissionDataRepository permissionDataRepository;

        public Permission()
            : this(new PermissionDataRepository(ApplicationDataContextFactoryProvider.GetFactory()))
        {
        }

        public Permission(PermissionDataRepository repository)
            : base(new Entity.Security.Permission(), repository)
        {
            this.permissionDataRepository = repository;
        }

        #region Properties

        public string Description
        {
            get { return _modelBase.Description; }
            set
            {
                // Notifies only on an actual change, so assigning the same value leaves listeners
                // untouched; Name and Privileges follow the same pattern.
                if (_modelBase.Description != value)
                {
                    _modelBase.Description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        public string Name
        {
            get { return _modelBase.Name; }
            set
            {
                if (_modelBase.Name != value)
                {
                    _modelBase.Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public PrivilegeOptions Privileges
        {
            // Stored as an int on the entity and cast to and from PrivilegeOptions, so any stored
            // int comes back cast as is.
            get { return (PrivilegeOptions) _modelBase.Privileges; }
            set
            {
                if (_modelBase.Privileges != (int)value)
                {
                    _modelBase.Privileges = (int) value;
                    NotifyPropertyChanged("Privileges");
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Exposes the entity within the assembly, as AddRole does with role.ModelBase when handing
        /// it to the repository.
        /// </summary>
        internal Entity.Security.Permission ModelBase
        {
            get { return _modelBase; }
        }

        /// <summary>
        /// Runs before a save and stamps the created and modified fields through
        /// ModelBaseAuditHelper.
        /// </summary>
        protected override void RecordBeforeSaveHandler(object sender, System.EventArgs e)
        {
            ModelBaseAuditHelper.HandleModelBaseBeforeSave(_modelBase);
        }

        protected override void RecordSavedHandler(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Yields at most one violation: an Error on Name when the name fails
        /// NonEmptyStringValidator.
        /// </summary>
        public override IEnumerable<RuleViolation> GetRuleViolations()
        {
            if (!NonEmptyStringValidator.IsValid(Name))
            {
                yield return new RuleViolation(RuleViolationLevel.Error, "Name is required.", "Name", "A valid and non-blank permission name is required.");
            }
        }

        /// <summary>
        /// Replaces the current entity with the one found by name and marks the object clean; a
        /// blank name throws ArgumentNullException and an unknown name throws
        /// RecordNotFoundException.
        /// </summary>
        public void LoadByName(string permissionName)
        {
            if (string.IsNullOrWhiteSpace(permissionName))
            {
                throw new System.ArgumentNullException(nameof(permissionName));
            }

            _modelBase = permissionDataRepository.GetByName(permissionName);
            if (_modelBase == null)
            {
                throw new RecordNotFoundException(permissionName);
            }
            _isDirty = false;
        }

        public async Task LoadByNameAsync(string permissionName)
        {
            // Awaiting the task rethrows any exception from LoadByName to the caller.
            await Task.Run(() =>
            {
                LoadByName(permissionName);
            });
        }

        public void AddRole(Role role)
        {
            if (role == null)
            {
                throw new System.ArgumentNullException(nameof(role));
            }

            // The link is written through the repository first, then the object is flagged dirty
            // and saved in the same call, so callers need no separate Save.
            permissionDataRepository.AddRole(_modelBase, role.ModelBase);
            _isDirty = true;
            Save();
        }

        public void AddRole(int roleId)
        {
            // Zero or negative ids throw before the repository is touched; the link is then made
            // from this permission's Id and the role id alone.
            if (roleId <= 0)
            {
                throw new System.ArgumentOutOfRangeException(nameof(roleId));
            }

            permissionDataRepository.AddRole(this.Id, roleId);
            _isDirty = true;
            Save();
        }

        public async Task AddRoleAsync(Role role)
        {
            await Task.Run(() =>
            {
                AddRole(role);
            });
        }

        public async Task AddRoleAsync(int roleId)
        {
            await Task.Run(() =>
            {
                AddRole(roleId);
            });
        }

        public void ClearRoles()
        {
            // Removes every role link for this permission, then flags dirty and saves as AddRole
            // does.
            permissionDataRepository.ClearRoles(_modelBase);
            _isDirty = true;
            Save();
        }

        public async Task ClearRolesAsync()
        {
            await Task.Run(() =>
            {
                ClearRoles();
            });
        }

        public RoleCollection GetRoles()
        {
            // Built from the entity's Roles collection as currently held, and a new collection is
            // created on every call.
            RoleCollection roleCollection = new RoleCollection();
            roleCollection.ApplyModels(this._modelBase.Roles);
            return roleCollection;
        }

        public async Task<RoleCollection> GetRolesAsync()
        {
            return await Task.Run(() =>
            {
                return GetRoles();
            });
        }

        public bool IsRolePermission(Role role)
        {
            // Expects a non-null role and compares by Id only.
            return IsRolePermission(role.Id);
        }

        public bool IsRolePermission(int roleId)
        {
            var roles = GetRoles();
            // True when any of the roles has the given id.
            return roles.Where(r => r.Id == roleId).Any();
        }

        public async Task<bool> IsRolePermissionAsync(Role role)
        {
            return await Task.Run(() =>
            {
                return IsRolePermission(role);
            });
        }

        public async Task<bool> IsRolePermissionAsync(int roleId)
        {
            return await Task.Run(() =>
            {
                return IsRolePermission(roleId);
            });
        }

        public void RemoveRole(Role role)
        {
            if (role == null)
            {
                throw new System.ArgumentNullException(nameof(role));
            }
            
            // Mirrors AddRole: the repository change comes first, then the object is flagged dirty
            // and saved.
            permissionDataRepository.RemoveRole(_modelBase, role.ModelBase);
            _isDirty = true;
            Save();
        }

        public void RemoveRole(int roleId)
        {
            if (roleId <= 0)
            {
                throw new System.ArgumentOutOfRangeException(nameof(roleId));
            }

            permissionDataRepository.RemoveRole(this.Id, roleId);
            _isDirty = true;
            Save();
        }

        public async Task RemoveRoleAsync(Role role)
        {
            await Task.Run(() =>
            {
                RemoveRole(role);
            });
        }

        public async Task RemoveRoleAsync(int roleId)
        {
            await Task.Run(() =>
            {
                RemoveRole(roleId);
            });
        }
        #endregion

        #region Internal Methods

        internal void ApplyModel(Entity.Security.Permission model)
        {
            // Swaps in an entity that was already loaded and marks the object clean, the same
            // state LoadByName leaves.
            _modelBase = model;
            _isDirty = false;
        }

        #endregion
    }
}
