using System.Collections.Generic;

namespace SOLLALIO.Galileo.BLL.Security
{
    /// <summary>
    /// Web safe user object for use with cross domain javascript.
    /// </summary>
    public class WebSafeUser
    {
        /// <summary>
        /// The roles of the user with their permissions.
        /// </summary>
        private List<object> _appRoles;

        /// <summary>
        /// The user's email address.
        /// </summary>
        private string _emailAddress;

        /// <summary>
        /// The user's friendly name.
        /// </summary>
        private string _friendlyName;

        /// <summary>
        /// The user's full name.
        /// </summary>
        private string _fullName;

        /// <summary>
        /// Gets or sets the ID of the base <see cref="T:User"/> object.
        /// </summary>
        private int _id;

        /// <summary>
        /// Flag indicating if the user is active.
        /// </summary>
        private bool _isActive;

        /// <summary>
        /// Flag indicating if the user is an application administrator.
        /// </summary>
        private bool _isAppAdmin;

        /// <summary>
        /// The username.
        /// </summary>
        private string _username;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebSafeUser"/> class.
        /// </summary>
        public WebSafeUser()
            : base()
        {
            // Starts as non-admin; MapUser only ever sets this to true and never back to false.
            _isAppAdmin = false;
            _appRoles = new List<object>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebSafeUser"/> class.
        /// </summary>
        /// <param name="user"><see cref="SOLLALIO.Galileo.BLL.Security.User"/> object to be mapped to the object.</param>
        public WebSafeUser(User user)
            : this()
        {
            // user must be non-null, since MapUser reads its properties straight away.
            MapUser(user);
        }

        /// <summary>
        /// Gets the <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> objects of the user.
        /// </summary>
        public List<object> AppRoles
        {
            get { return _appRoles; }
        }

        /// <summary>
        /// Gets or sets the email address of the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.
        /// </summary>
        public string EmailAddress
        {
            get { return _emailAddress; }
            set { _emailAddress = value; }
        }

        /// <summary>
        /// Gets or sets the friendly name of the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.
        /// </summary>
        public string FriendlyName
        {
            get { return _friendlyName; }
            set { _friendlyName = value; }
        }

        /// <summary>
        /// Gets or sets the full name of the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.
        /// </summary>
        public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; }
        }

        /// <summary>
        /// Gets or sets the ID of the base <see cref="T:User"/> object.
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object is active.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the entity is an application administrator.
        /// </summary>
        /// <value>
        /// <c>true</c> if the user is an application administrator; otherwise, <c>false</c>.
        /// </value>
        public bool IsAppAdmin
        {
            get { return _isAppAdmin; }
            set { _isAppAdmin = value; }
        }

        /// <summary>
        /// Gets or sets the username of the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.
        /// </summary>
        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        /// <summary>
        /// Map a <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object to the current object.
        /// </summary>
        /// <param name="user"><see cref="SOLLALIO.Galileo.BLL.Security.User"/> object to be mapped.</param>
        public void MapUser(User user)
        {
            // Scalar fields are overwritten on each call, and _isAppAdmin is reset below, so
            // mapping a second user carries nothing over.
            _id = user.Id;
            _username = user.Username;
            _friendlyName = user.FriendlyName;
            _fullName = user.FullName;
            _emailAddress = user.EmailAddress;
            _isActive = user.IsActive;

            // Reset the AppRoles and the admin flag first.
            this.AppRoles.Clear();
            _isAppAdmin = false;

            // Roles are cleared above and rebuilt here, so repeated calls do not duplicate
            // entries.
            var roles = user.GetRoles();
            foreach (Role role in roles)
            {
                // Only a non-component admin role makes the user an application admin; admin
                // rights on a single component do not.
                if (role.IsAdmin && !role.IsComponentRole)
                    _isAppAdmin = true;

                // FindAll with an always-true predicate copies the whole permission list.
                var permissions = role.GetPermissions().FindAll(p => true);
                var webSafePermissions = new List<object>();
                foreach (Permission permission in permissions)
                {
                    // Anonymous objects hold only the name and privilege text, so nothing else on
                    // the permission is exposed to the browser.
                    webSafePermissions.Add(new { Name = permission.Name, Privilege = permission.Privileges.ToString() });
                }

                var roleObj = new { Name = role.Name, Permissions = webSafePermissions };
                this.AppRoles.Add(roleObj);
            }
        }
    }
}
