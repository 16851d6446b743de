using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.ObjectModel;
using SOLLALIO.Framework.Data;

namespace SOLLALIO.Galileo.Entity.Security
{
    public enum Permissions
    {
        PLAYBOOK_DETAILS,
        PLAYBOOK_OWNER,
        ASSESSMENT_DETAILS
    }

    /// <summary>
    /// A named permission that roles can hold.
    /// </summary>
    public class Permission : ModelBase
    {
        /// <summary>
        /// The values stored in Privileges; the same bits as the business layer's
        /// PrivilegeOptions Read and Edit.
        /// </summary>
        public static class ValidPermissions
        {
            public const int Read = 0x00000002;
            public const int Write = 0x00000004;
        }

        #region Fields

        private string _description;
        private string _name;
        /// <summary>
        /// A plain integer with no range check; its values are those of ValidPermissions.
        /// </summary>
        private int _privileges;
        private ICollection<Role> _roles;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Objects instantiated using the default constructor SHOULD NOT be persisted to the database.
        /// </summary>
        public Permission()
        {
            // Starts empty so roles can be added to a new permission before it is loaded from or
            // saved to the store.
            _roles = new Collection<Role>();
        }

        #endregion Constructor

        #region Properties

        [MaxLength(256, ErrorMessage = "The permission description must be less than 256 characters.")]
        public string Description
        {
            get { return (_description); }
            set
            {
                // Only a real change raises a notification; setting the same string again stays
                // silent.
                if (_description != value)
                {
                    _description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Must be unique across permissions and no more than 64 characters.
        /// </summary>
        [Required(ErrorMessage = "Permission Name is a required field.")]
        [MaxLength(64, ErrorMessage = "The permission name must be less than 64 characters.")]
        [Index("IX_Permission_Name", 1, IsUnique = true)]
        public string Name
        {
            get { return (_name); }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public int Privileges
        {
            get { return (_privileges); }
            set
            {
                if (_privileges != value)
                {
                    _privileges = value;
                    NotifyPropertyChanged("Privileges");
                }
            }
        }

        /// <summary>
        /// Collection of roles to which the permission may be added.
        /// </summary>
        public ICollection<Role> Roles
        {
            get { return (_roles); }
            set
            {
                // Compares references only, so assigning a different collection with the same
                // items still raises a change.
                if (object.ReferenceEquals(_roles, value) == false)
                {
                    _roles = value;
                    NotifyPropertyChanged("Roles");
                }
            }
        }

        #endregion Properties
    }
}
