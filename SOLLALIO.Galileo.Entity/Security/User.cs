/*
 * Defines an application user stored through ModelBase and IEntity: login name, e-mail, display
 * names, active flag, UTC first and last login times, authentication-provider settings, and links
 * to Roles, ComponentRoles and Teams. Every setter compares the new value with its backing field
 * and calls NotifyPropertyChanged with the property name only when they differ. Strings, dates and
 * flags are compared by value, collections by reference. Username and EmailAddress each carry a
 * unique index, so no two saved users may share either value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.ObjectModel;
using SOLLALIO.Framework.Data;
using SOLLALIO.Galileo.Entity.Entities;

namespace SOLLALIO.Galileo.Entity.Security
{
    public class User : ModelBase, IEntity
    {
        #region Fields

        private string _authProviderIdentifier;
        private string _authProviderSecret;
        private int _authProviderType;
        private ICollection<UserComponentRole> _componentRoles;
        private string _emailAddress;
        private DateTime _firstLoginDateUTC;
        private string _friendlyName;
        private string _fullName;
        private bool _isActive;
        private DateTime _lastLoginDateUTC;
        private ICollection<Role> _roles;
        /// <summary>
        /// _teams is not created in the constructor, so Teams stays null on a new User until it is
        /// assigned or loaded.
        /// </summary>
        private ICollection<Team> _teams;
        private string _username;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Objects instantiated using the default Ctor SHOULD NOT be persisted to the database
        /// </summary>
        public User()
        {
            // Roles and ComponentRoles start empty rather than null, so code can add to them on a
            // new user at once.
            _roles = new Collection<Role>();
            _componentRoles = new Collection<UserComponentRole>();
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// The identifier and secret are checked only for length by validation; the setters store
        /// whatever string is given, null included.
        /// </summary>
        [StringLength(255, ErrorMessage = "AuthenticationProviderIdentifier cannot exceed 255 characters")]
        public string AuthenticationProviderIdentifier
        {
            get { return (_authProviderIdentifier); }
            set
            {
                if (_authProviderIdentifier != value)
                {
                    _authProviderIdentifier = value;
                    NotifyPropertyChanged("AuthenticationProviderIdentifier");
                }
            }
        }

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
        /// Range rejects negative provider types only at validation; the setter accepts any int.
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
        /// Collection of component roles which are asssociated with the user
        /// </summary>
        public ICollection<UserComponentRole> ComponentRoles
        {
            // ComponentRoles holds UserComponentRole link rows, each naming a user, a Role and a
            // component id, type and code.
            get { return (_componentRoles); }
            set
            {
                if (object.ReferenceEquals(_componentRoles, value) == false)
                {
                    _componentRoles = value;
                    NotifyPropertyChanged("ComponentRoles");
                }
            }
        }

        /// <summary>
        /// Before and after the @ the pattern accepts only letters, digits, underscore, hyphen and
        /// dot, and it needs a final dot followed by 2 to 5 letters. A plus sign in the local part,
        /// or a six-letter final suffix, fails validation.
        /// </summary>
        [Required(ErrorMessage = "EmailAddress is a required field.")]
        [StringLength(256, ErrorMessage = "EmailAddress cannot be longer than 256 characters.")]
        [RegularExpression(@"^([a-zA-Z0-9_\-\.]+)@([a-zA-Z0-9_\-\.]+)\.([a-zA-Z]{2,5})$",
                            ErrorMessage = "Must be a valid email address.")]
        [Index("IX_Users_EmailAddress", 2, IsUnique = true)]
        public string EmailAddress
        {
            get { return (_emailAddress); }
            set
            {
                if (_emailAddress != value)
                {
                    _emailAddress = value;
                    NotifyPropertyChanged("EmailAddress");
                }
            }
        }

        /// <summary>
        /// Unset login dates hold DateTime.MinValue; UTC is not enforced, because DateTime.Kind is
        /// neither checked nor converted.
        /// </summary>
        public DateTime FirstLoginDateUTC
        {
            get { return (_firstLoginDateUTC); }
            set
            {
                // DateTime equality compares ticks only, so the same instant with a different Kind
                // counts as equal and makes no notification call.
                if (_firstLoginDateUTC != value)
                {
                    _firstLoginDateUTC = value;
                    NotifyPropertyChanged("FirstLoginDateUTC");
                }
            }
        }

        [Required(ErrorMessage = "FriendlyName is a required field.")]
        [StringLength(256, ErrorMessage = "FriendlyName cannot be longer than 256 characters.")]
        public string FriendlyName
        {
            get { return (_friendlyName); }
            set
            {
                // As with every string setter here, != compares text, so reassigning an equal
                // string makes no notification call.
                if (_friendlyName != value)
                {
                    _friendlyName = value;
                    NotifyPropertyChanged("FriendlyName");
                }
            }
        }

        [Required(ErrorMessage = "FullName is a required field.")]
        [StringLength(256, ErrorMessage = "FullName cannot be longer than 256 characters.")]
        public string FullName
        {
            get { return (_fullName); }
            set
            {
                if (_fullName != value)
                {
                    _fullName = value;
                    NotifyPropertyChanged("FullName");
                }
            }
        }

        /// <summary>
        /// IsActive defaults to false, so a new user is inactive until it is set.
        /// </summary>
        public bool IsActive
        {
            get { return (_isActive); }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    NotifyPropertyChanged("IsActive");
                }
            }
        }

        public DateTime LastLoginDateUTC
        {
            get { return (_lastLoginDateUTC); }
            set
            {
                if (_lastLoginDateUTC != value)
                {
                    _lastLoginDateUTC = value;
                    NotifyPropertyChanged("LastLoginDateUTC");
                }
            }
        }

        /// <summary>
        /// Collection of security roles which have been assiuged to the user
        /// </summary>
        public ICollection<Role> Roles
        {
            get { return (_roles); }
            set
            {
                if (object.ReferenceEquals(_roles, value) == false)
                {
                    _roles = value;
                    NotifyPropertyChanged("Roles");
                }
            }
        }

        /// <summary>
        /// Teams is virtual, unlike Roles and ComponentRoles, so only Teams can be lazy-loaded by
        /// an Entity Framework proxy.
        /// </summary>
        public virtual ICollection<Team> Teams
        {
            get { return (_teams); }
            set
            {
                if (object.ReferenceEquals(_teams, value) == false)
                {
                    _teams = value;
                    NotifyPropertyChanged("Teams");
                }
            }
        }

        /// <summary>
        /// Validation allows up to 32 characters, and the unique IX_Users_Username index rejects
        /// saving a second user with the same username.
        /// </summary>
        [Required(ErrorMessage = "Username is a required field.")]
        [StringLength(32, ErrorMessage = "Username cannot be longer than 20 characters.")]
        [Index("IX_Users_Username", 1, IsUnique = true)]
        public string Username
        {
            get { return (_username); }
            set
            {
                if (_username != value)
                {
                    _username = value;
                    NotifyPropertyChanged("Username");
                }
            }
        }

        #endregion Properties
    }
}
