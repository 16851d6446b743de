/*
 * Defines a security role stored through ModelBase: its name, description, admin and component
 * flags, authentication-provider settings, and the Permissions and Users it links. Most setters
 * compare the new value with the backing field and call NotifyPropertyChanged with the property
 * name only when they differ. Collection setters compare by reference, so assigning the same
 * collection instance makes no call even if its contents changed. ComponentType is the one
 * property set without that check.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.ObjectModel;
using SOLLALIO.Framework.Data;

namespace SOLLALIO.Galileo.Entity.Security
{
    /// <summary>
    /// Values follow declaration order: ADMIN is 0 and REVIEWER is 1.
    /// </summary>
    public enum Roles
    {
        ADMIN,
        REVIEWER
    }

    public class Role : ModelBase
    {
        #region Fields

        private string _authProviderIdentifier;
        private string _authProviderSecret;
        private int _authProviderType;
        private int _componentType;
        private string _description;
        private bool _isAdmin;
        private bool _isComponentRole;
        private string _name;
        private ICollection<Permission> _permissions;
        private ICollection<User> _users;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Objects instantiated using the default constructor SHOULD NOT be persisted to the database.
        /// </summary>
        public Role()
        {
            // Creating both collections up front lets callers add users and permissions to a new
            // role without null checks.
            _users = new Collection<User>();
            _permissions = new Collection<Permission>();
        }

        #endregion Constructor

        #region Properties

        [StringLength(255, ErrorMessage = "AuthenticationProviderIdentifier cannot exceed 255 characters")]
        public string AuthenticationProviderIdentifier
        {
            get { return (_authProviderIdentifier); }
            set
            {
                // The != operator on strings compares contents, so assigning an equal string held
                // in a different instance makes no notification call.
                if (_authProviderIdentifier != value)
                {
                    _authProviderIdentifier = value;
                    NotifyPropertyChanged("AuthenticationProviderIdentifier");
                }
            }
        }

        /// <summary>
        /// Validation allows at most 255 characters; the setter stores the value as given.
        /// </summary>
        [StringLength(255, ErrorMessage = "AuthenticationProviderSecret cannot exceed 255 characters")]
        public string AuthenticationProviderSecret
        {
            get { return (_authProviderSecret); }
            set
            {
                if (_authProviderSecret != value)
                {
                    _authProviderSecret = value;
                    NotifyPropertyChanged("AuthenticationProviderSecret");
                }
            }
        }

        /// <summary>
        /// Range keeps the provider type non-negative; the setter accepts any int, and only
        /// validation rejects negative values.
        /// </summary>
        [Range(0, int.MaxValue, ErrorMessage = "AutenticationProviderType not in expected range.")]
        public int AuthenticationProviderType
        {
            get { return (_authProviderType); }
            set
            {
                if (_authProviderType != value)
                {
                    _authProviderType = value;
                    NotifyPropertyChanged("AuthenticationProviderType");
                }
            }
        }

        /// <summary>
        /// ComponentType skips the equality check and NotifyPropertyChanged, so changing it sends
        /// no change notification.
        /// </summary>
        [Index("IX_Role_ComponentType", 1, IsUnique = false)]
        public int ComponentType
        {
            get { return _componentType; }
            set { _componentType = value; }
        }

        [MaxLength(256, ErrorMessage = "The role description must be less than 256 characters.")]
        public string Description
        {
            get { return (_description); }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        public bool IsAdmin
        {
            get { return (_isAdmin); }
            set
            {
                if (_isAdmin != value)
                {
                    _isAdmin = value;
                    NotifyPropertyChanged("IsAdmin");
                }
            }
        }

        /// <summary>
        /// IsComponentRole and ComponentType are independent fields; setting one leaves the other
        /// unchanged.
        /// </summary>
        public bool IsComponentRole
        {
            get { return (_isComponentRole); }
            set
            {
                if (_isComponentRole != value)
                {
                    _isComponentRole = value;
                    NotifyPropertyChanged("IsComponentRole");
                }
            }
        }

        /// <summary>
        /// With AllowEmptyStrings set to false, an empty or whitespace-only name fails validation,
        /// and IX_Roles_Name requires names to be unique across roles.
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "A role name must be specified.")]
        [MaxLength(64, ErrorMessage = "The role name must be less than 64 characters.")]
        [Index("IX_Roles_Name", 1, IsUnique = true)]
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

        /// <summary>
        /// Collection of permissions which are asssociated with the role
        /// </summary>
        public ICollection<Permission> Permissions
        {
            get { return (_permissions); }
            set
            {
                // A setter call with the same collection instance makes no notification call,
                // while any different instance does, even one holding the same items.
                if (object.ReferenceEquals(_permissions, value) == false)
                {
                    _permissions = value;
                    NotifyPropertyChanged("Permissions");
                }
            }
        }

        /// <summary>
        /// Collection of users who are in the assigned to the role.
        ///
        /// Elements in the collection must be persisted in the data store.
        /// </summary>
        public ICollection<User> Users
        {
            get { return (_users); }
            set
            {
                if (object.ReferenceEquals(_users, value) == false)
                {
                    _users = value;
                    NotifyPropertyChanged("Users");
                }
            }
        }

        #endregion Properties
    }
}
