/*
 * Holds security settings read from appSettings: automatic user creation, principal resolution,
 * default role names for each level, admin, editor and read-only group values, and directory
 * domain values. As in the other configuration classes, the base constructor calls
 * LoadFromConfiguration unless false is passed. The three domain fields start empty but fall back
 * to fixed domain strings when loaded. So their value for a missing key depends on whether loading
 * ran.
 */
namespace SOLLALIO.Galileo.Config
{
    public class SecurityConfiguration : ConfigurationBase
    {
        #region constructors
        public SecurityConfiguration()
        {
        }

        public SecurityConfiguration(bool loadFromConfiguration) : base(loadFromConfiguration)
        {
        }

        #endregion constructors

        #region private variables
        private bool _enableAutomaticUserCreation = false;
        private string _defaultAppRoleName = string.Empty;
        private string _defaultSiteRoleName = string.Empty;
        private string _defaultPlantRoleName = string.Empty;
        private string _defaultProductionUnitRoleName = string.Empty;
        private string _defaultProductionLineRoleName = string.Empty;
        private string _adminGroups = string.Empty;
        private string _editorGroups = string.Empty;
        private string _readOnlyGroups = string.Empty;
        private string _defaultDomainContainer = string.Empty;
        private string _defaultDomainComponent = string.Empty;
        private string _defaultDomain = string.Empty;
        private bool _forceUserPrincipalResolution = true;
        /// <summary>
        /// Set only by this initializer or by its setter, because LoadFromConfiguration does not
        /// assign it. Its value therefore stays true regardless of the config file.
        /// </summary>
        private bool _preventExceptionLeak = true;
        private bool _useSystemAccount = false;
        #endregion private variables

        #region properties
        public bool EnableAutomaticUserCreation { get { return _enableAutomaticUserCreation; } set { _enableAutomaticUserCreation = value; } }
        public bool ForceUserPrincipalResolution { get { return _forceUserPrincipalResolution; } set { _forceUserPrincipalResolution = value; } }
        public string DefaultAppRoleName { get { return _defaultAppRoleName; } set { _defaultAppRoleName = value; } }
        public string DefaultSiteRoleName { get { return _defaultSiteRoleName; } set { _defaultSiteRoleName = value; } }
        public string DefaultPlantRoleName { get { return _defaultPlantRoleName; } set { _defaultPlantRoleName = value; } }
        public string DefaultProductionUnitRoleName { get { return _defaultProductionUnitRoleName; } set { _defaultProductionUnitRoleName = value; } }
        public string DefaultProductionLineRoleName { get { return _defaultProductionLineRoleName; } set { _defaultProductionLineRoleName = value; } }
        public string AdminGroups { get { return _adminGroups; } set { _adminGroups = value; } }
        public string EditorGroups { get { return _editorGroups; } set { _editorGroups = value; } }
        public string ReadOnlyGroups { get { return _readOnlyGroups; } set { _readOnlyGroups = value; } }
        public string DefaultDomainContainer { get { return _defaultDomainContainer; } set { _defaultDomainContainer = value; } }
        public string DefaultDomainComponent { get { return _defaultDomainComponent; } set { _defaultDomainComponent = value; } }
        public string DefaultDomain { get { return _defaultDomain; } set { _defaultDomain = value; } }
        public bool PreventExceptionLeak { get { return _preventExceptionLeak; } set { _preventExceptionLeak = value; } }
        public bool UseSystemAccount { get { return _useSystemAccount; } set { _useSystemAccount = value; } }
        #endregion properties

        #region methods
        public override void LoadFromConfiguration()
        {
            // Boolean keys use GetConfigurationValueAsBool, which returns the given default when
            // the key is absent or Boolean.Parse throws. String keys use GetConfigurationValue,
            // which also treats an empty value as absent, so a blank entry yields the fallback
            // rather than an empty string.
            _enableAutomaticUserCreation = GetConfigurationValueAsBool("EnableAutomaticUserCreation", false);
            _forceUserPrincipalResolution = GetConfigurationValueAsBool("ForceUserPrincipalResolution", true);
            _defaultAppRoleName = GetConfigurationValue("DefaultAppRoleName", string.Empty);
            _defaultSiteRoleName = GetConfigurationValue("DefaultSiteRoleName", string.Empty);
            _defaultPlantRoleName = GetConfigurationValue("DefaultPlantRoleName", string.Empty);
            _defaultProductionUnitRoleName = GetConfigurationValue("DefaultProductionUnitRoleName", string.Empty);
            _defaultProductionLineRoleName = GetConfigurationValue("DefaultProductionLineRoleName", string.Empty);
            _adminGroups = GetConfigurationValue("AdminGroups", string.Empty);
            _editorGroups = GetConfigurationValue("EditorGroups", string.Empty);
            _readOnlyGroups = GetConfigurationValue("ReadOnlyGroups", string.Empty);
            // Unlike the other string keys, these three fall back to non-empty literals. After
            // loading they are never empty, even when the config leaves them blank. When loading
            // is skipped, they keep the empty initializers.
            _defaultDomainContainer = GetConfigurationValue("DefaultDomainContainer", "DC=SOLLALIO,DC=EXAMPLE");
            _defaultDomainComponent = GetConfigurationValue("DefaultDomainComponent", "DC=NA");
            _defaultDomain = GetConfigurationValue("DefaultDomain", "SOLLALIO.EXAMPLE");
            // No assignment in this method reads another field, so the order of these lookups does
            // not affect the result.
            _useSystemAccount = GetConfigurationValueAsBool("UseSystemAccount", false);
        }
        #endregion methods
    }
}
