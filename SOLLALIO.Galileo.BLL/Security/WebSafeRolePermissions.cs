namespace SOLLALIO.Galileo.BLL.Security
{
    /// <summary>
    /// Web safe role class for processing cross domain javascript.
    /// </summary>
    public class WebSafeRolePermissions
    {
        /// <summary>
        /// Flag indicating if the current role can create tools.
        /// </summary>
        private bool _canCreate;

        /// <summary>
        /// Flag indicating if the current role can delete tools.
        /// </summary>
        private bool _canDelete;

        /// <summary>
        /// Flag indicating if the current role can edit tools.
        /// </summary>
        private bool _canEdit;

        /// <summary>
        /// Flag indicating if the current role can read tools.
        /// </summary>
        private bool _canRead;

        /// <summary>
        /// Flag indicating if the current role can submit tools.
        /// </summary>
        private bool _canSubmit;

        /// <summary>
        /// The name of the role.
        /// </summary>
        private string _name;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebSafeRolePermissions"/> class.
        /// </summary>
        public WebSafeRolePermissions()
            : base()
        {
            // Every permission starts denied and the name empty, so a fresh instance grants
            // nothing.
            _name = string.Empty;
            _canRead = false;
            _canEdit = false;
            _canDelete = false;
            _canCreate = false;
            _canSubmit = false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this role can create <see cref="SOLLALIO.Galileo.BLL.Tool"/> objects.
        /// </summary>
        public bool CanCreate
        {
            get { return _canCreate; }
            set { _canCreate = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this role can delete <see cref="SOLLALIO.Galileo.BLL.Tool"/> objects.
        /// </summary>
        public bool CanDelete
        {
            get { return _canDelete; }
            set { _canDelete = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this role can edit <see cref="SOLLALIO.Galileo.BLL.Tool"/> objects.
        /// </summary>
        public bool CanEdit
        {
            get { return _canEdit; }
            set { _canEdit = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this role can read <see cref="SOLLALIO.Galileo.BLL.Tool"/> objects.
        /// </summary>
        public bool CanRead
        {
            get { return _canRead; }
            set { _canRead = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this role can submit <see cref="SOLLALIO.Galileo.BLL.Tool"/> objects.
        /// </summary>
        public bool CanSubmit
        {
            get { return _canSubmit; }
            set { _canSubmit = value; }
        }

        /// <summary>
        /// Gets or sets the name of the role.
        /// </summary>
        /// <value>
        /// The role's name.
        /// </value>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
    }
}
