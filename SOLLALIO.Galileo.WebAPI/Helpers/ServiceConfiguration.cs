using System;
using System.Configuration;

namespace SOLLALIO.Galileo.WebAPI.Helpers
{
    /// <summary>
    /// Settings used to configure the service instance.
    /// </summary>
    internal class ServiceConfiguration
    {
        /// <summary>
        /// Retrieves and formats service configuration values from the
        /// configurationManager.
        /// </summary>
        public ServiceConfiguration() : this(true)
        {
        }

        /// <summary>
        /// Initializes a serviceConfiguration instance.
        /// </summary>
        /// <param name="loadFromConfiguration">Boolean representing whether values should be retrieved from config.</param>
        public ServiceConfiguration(bool loadFromConfiguration)
        {
            if (loadFromConfiguration)
                LoadFromConfiguration();
        }

        private bool _databaseLoggingEnabled;
        private bool _migrateDatabaseOnContextInitialization;
        private bool _seedDebugEnabled;
        private bool _verboseValidationErrorsEnabled;
        private string _applicationLogPath = string.Empty;
        private bool _environmentIsProduction = true;
        private bool _preventExceptionLeak = true; 

        public virtual string ApplicationLogPath
        {
            get { return _applicationLogPath; }
            set { _applicationLogPath = value; }
        }

        public virtual bool DatabaseLoggingEnabled
        {
            get { return _databaseLoggingEnabled; }
            set { _databaseLoggingEnabled = value; }
        }

        public bool EnableAutomaticUserCreation { get; set; }

        public virtual bool EnvironmentIsProduction
        {
            get { return _environmentIsProduction; }
            set { _environmentIsProduction = value; }
        }

        public bool ForceUserPrincipalResolution { get; set; }

        public virtual bool MigrateDatabaseOnContextInitialization
        {
            get { return _migrateDatabaseOnContextInitialization; }
            set { _migrateDatabaseOnContextInitialization = value; }
        }

        public bool PreventExceptionLeak
        {
            get { return _preventExceptionLeak; }
            set { _preventExceptionLeak = value; }
        }

        public bool SeedDebugEnabled
        {
            get { return _seedDebugEnabled; }
            set { _seedDebugEnabled = value; }
        }

        public virtual bool VerboseValidationErrorsEnabled
        {
            get { return _verboseValidationErrorsEnabled; }
            set { _verboseValidationErrorsEnabled = value; }
        }


        /// <summary>
        /// Loads service configuration values from the config file.
        /// </summary>
        public void LoadFromConfiguration()
        {
            _applicationLogPath = GetConfigurationValue("ApplicationLogPath", String.Empty);
            _databaseLoggingEnabled = GetConfigurationValueAsBool("DatabaseLoggingEnabled", false);
            _verboseValidationErrorsEnabled = GetConfigurationValueAsBool("VerboseValidationErrorsEnabled", false);
            _environmentIsProduction = GetConfigurationValueAsBool("EnvironmentIsProduction", true);
            _migrateDatabaseOnContextInitialization = GetConfigurationValueAsBool("MigrateDatabaseOnContextInitialization",
                                                                                  false);
            _seedDebugEnabled = GetConfigurationValueAsBool("SeedDebugEnabled", false);
            _preventExceptionLeak = GetConfigurationValueAsBool("PreventExceptionLeak", true);
        }

        /// <summary>
        /// Retrieves and configuration string value from the application configuration file.
        /// </summary>
        /// <param name="settingsKey">Application settings key to retrieve value for.</param>
        /// <param name="defaultValue">Default value to be used for the configuration. 
        /// If the value cannot be retrieved, the passed value will be returned.</param>
        /// <returns>Configured string value if applicable otherwise passed default string value.</returns>
        private string GetConfigurationValue(string settingsKey, string defaultValue)
        {
            try
            {
                return ConfigurationManager.AppSettings[settingsKey] ?? defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Retrieves and configuration boolean value from the application configuration file.
        /// </summary>
        /// <param name="settingsKey">Application settings key to retrieve value for.</param>
        /// <param name="defaultValue">Default value to be used for the configuration. 
        /// If the value cannot be retrieved, the passed value will be returned.</param>
        /// <returns>Configured boolean value if applicable otherwise passed default boolean value.</returns>
        private bool GetConfigurationValueAsBool(string settingsKey, bool defaultValue)
        {
            try
            {
                return Boolean.Parse(ConfigurationManager.AppSettings[settingsKey]);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
