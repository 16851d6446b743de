/*
 * Links one User to one Role for a single component identified by id, type and code, stored
 * through ModelBase. Unlike User and Role, its setters write straight to the fields and never call
 * NotifyPropertyChanged. UserId, RoleId and ComponentType form the composite index
 * IX_UserComponentRole_UserRoleComponentType in that column order. The index is not unique, so the
 * same combination may be stored more than once.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using SOLLALIO.Framework.Data;

namespace SOLLALIO.Galileo.Entity.Security
{
    public class UserComponentRole : ModelBase
    {
        #region Fields

        private int _componentId;

        /// <summary>
        /// ComponentCode starts as an empty string rather than null.
        /// </summary>
        private string _componentCode = string.Empty;

        private int _componentType;

        private Role _role;

        private int _roleId;

        private User _user;

        private int _userId;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Objects instantiated using the default constructor SHOULD NOT be persisted to the database.
        /// </summary>
        public UserComponentRole()
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Validation allows at most 8 characters; the setter stores longer values unchanged.
        /// </summary>
        [MaxLength(8, ErrorMessage = "The component code cannot be more than 8 characters in length.")]
        [Index("IX_UserComponentRole_ComponentCode", 1, IsUnique = false)]
        public string ComponentCode
        {
            get { return (_componentCode); }
            set { _componentCode = value; }
        }

        /// <summary>
        /// Range starts at zero, so a ComponentId of 0 passes validation while a negative id fails.
        /// </summary>
        [Range(0, int.MaxValue, ErrorMessage = "Component Id exceeds expected range.")]
        [Index("IX_UserComponentRole_ComponentId", 1, IsUnique = false)]
        public int ComponentId
        {
            get { return (_componentId); }
            set { _componentId = value; }
        }

        [Index("IX_UserComponentRole_UserRoleComponentType", 3, IsUnique = false)]
        public int ComponentType
        {
            get { return (_componentType); }
            set
            {
                _componentType = value;
            }
        }

        public virtual Role Role
        {
            get { return (_role); }
            set { _role = value; }
        }

        /// <summary>
        /// Required never fails on an int, so the Range lower bound of 1 is what rejects an unset
        /// RoleId of 0.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "Role identifier exceeds expected range.")]
        [Required(ErrorMessage = "RoleId is a required field.")]
        [Index("IX_UserComponentRole_UserRoleComponentType", 2, IsUnique = false)]
        public int RoleId
        {
            get { return (_roleId); }
            set { _roleId = value; }
        }

        public virtual User User
        {
            get { return (_user); }
            set { _user = value; }
        }

        /// <summary>
        /// The same rule as RoleId applies: an unset UserId of 0 fails the Range check.
        /// </summary>
        [Range(1, int.MaxValue, ErrorMessage = "User identifier exceeds expected range.")]
        [Required(ErrorMessage = "UserId is a required field.")]
        [Index("IX_UserComponentRole_UserRoleComponentType", 1, IsUnique = false)]
        public int UserId
        {
            get { return (_userId); }
            set { _userId = value; }
        }

        #endregion Properties
    }
}
