/*
 * Holds application-wide logging and environment switches, filled from appSettings through
 * ConfigurationBase. Constructing with no argument, or with true, makes the base constructor call
 * LoadFromConfiguration, which overwrites every field. Passing false keeps the field initializers.
 * The fallbacks passed to the lookups match those initializers, so a missing key gives the same
 * value as not loading at all.
 */
using Newtonsoft.Json;

namespace SOLLALIO.Galileo.Config
{
    public class ApplicationConfiguration : ConfigurationBase
    {

        #region private variables

        private bool _verboseValidationErrorsEnabled = false;
        private bool _databaseLoggingEnabled = true;
        private bool _environmentIsProduction = true;
        private string _applicationLogPath = string.Empty;

        #endregion private variables

        #region constructors

        public ApplicationConfiguration()
        {
        }

        public ApplicationConfiguration(bool loadFromConfiguration) : base(loadFromConfiguration)
        {
        }

        #region Log Serialization Settings
        public JsonSerializerSettings LogSerializerSettings
        {
            get
            {
                // A fresh settings object is built on each read, so a caller that changes it
                // affects no other caller. With Ignore, the serializer skips a property that
                // points back to an object already being written instead of throwing.
                return new JsonSerializerSettings
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                };
            }
        }

        #endregion Log Serialization Settings

        #endregion constructors

        #region properties

        public virtual string ApplicationLogPath
        {
            get { return _applicationLogPath; }
            set { _applicationLogPath = value; }
        }
        public virtual bool DatabaseLoggingEnabled { get { return _databaseLoggingEnabled; } set { _databaseLoggingEnabled = value; } }

        public virtual bool EnvironmentIsProduction { get { return _environmentIsProduction; } set { _environmentIsProduction = value; } }
        public virtual bool VerboseValidationErrorsEnabled { get { return _verboseValidationErrorsEnabled; } set { _verboseValidationErrorsEnabled = value; } }

        #endregion properties

        #region methods

        public override void LoadFromConfiguration()
        {
            // An absent or empty path key leaves the path empty. For the boolean keys, text that
            // Boolean.Parse rejects, such as "yes" or "1", falls back to the listed default, while
            // "TRUE" or " true " still parse as true.
            _applicationLogPath = GetConfigurationValue("ApplicationLogPath", string.Empty);
            _verboseValidationErrorsEnabled = GetConfigurationValueAsBool("VerboseValidationErrorsEnabled", false);
            _environmentIsProduction = GetConfigurationValueAsBool("EnvironmentIsProduction", true);
            _databaseLoggingEnabled = GetConfigurationValueAsBool("DatabaseLoggingEnabled", true);
        }

        #endregion methods
    }
}
