/*
 * Carries two database start-up switches read from appSettings. The parameterless constructor
 * reaches the base constructor with true, which runs LoadFromConfiguration before this class's
 * empty constructor body. With false, both switches stay false until set.
 */
namespace SOLLALIO.Galileo.Config
{
    public class DataConfiguration : ConfigurationBase
    {
        #region constructors

        public DataConfiguration()
        {
        }

        public DataConfiguration(bool loadFromConfiguration) : base(loadFromConfiguration)
        {
        }

        #endregion constructors

        #region private variables

        bool _migrateDatabaseOnContextInitialization = false;
        bool _seedDebugEnabled = false;

        #endregion private variables

        #region properties

        public virtual bool MigrateDatabaseOnContextInitialization { get { return _migrateDatabaseOnContextInitialization; } set { _migrateDatabaseOnContextInitialization = value; } }
        public bool SeedDebugEnabled { get { return _seedDebugEnabled; } set { _seedDebugEnabled = value; } }
        #endregion properties

        #region methods

        public override void LoadFromConfiguration()
        {
            // Both keys fall back to false, so a missing entry, or text Boolean.Parse rejects,
            // leaves the switch off.
            _migrateDatabaseOnContextInitialization = GetConfigurationValueAsBool("MigrateDatabaseOnContextInitialization", false);
            _seedDebugEnabled = GetConfigurationValueAsBool("SeedDebugEnabled", false);
        }

        #endregion methods

    }
}
