using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SOLLALIO.Galileo.Data
{
    /// <summary>
    /// Provides easier access to the data configuration settings found in SOLLALIO.Config.dll.config
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class ApplicationDataConfiguration
    {
        #region Constructor(s)

        /// <summary>
        /// Constructor loads values from app config file where appropriate.
        /// </summary>
        public ApplicationDataConfiguration()
            : this(loadFromConfiguration: true)
        {
        }

        /// <summary>
        /// Constructor that can load values from app.config if desired.
        /// </summary>
        /// <param name="loadFromConfiguration">
        /// Load values from app.config file.
        /// </param>
        public ApplicationDataConfiguration(bool loadFromConfiguration)
        {
            // Passing false leaves every setting at its field initializer: production true, the
            // other three flags false.
            if (loadFromConfiguration)
            {
                LoadFromConfiguration();
            }
        }

        #endregion Constructor(s)

        #region Public Properties

        #region Configuration Settings

        /// <summary>
        /// Production environment flag.
        /// </summary>
        private bool _environmentIsProduction = true;

        /// <summary>
        /// Defaults to true, so an absent or unparsable setting is treated as production.
        /// </summary>
        public virtual bool EnvironmentIsProduction
        {
            get { return _environmentIsProduction; }
            set { _environmentIsProduction = value; }
        }

        /// <summary>
        /// Defaults to false until LoadFromConfiguration runs.
        /// </summary>
        private bool _migrateDatabaseOnContextInitialization;
        /// <summary>
        /// Migrate database on context initialization flag.
        /// </summary>
        public virtual bool MigrateDatabaseOnContextInitialization
        {
            get
            {
                return _migrateDatabaseOnContextInitialization;
            }

            set { _migrateDatabaseOnContextInitialization = value; }
        }

        private bool _seedDebugEnabled;
        /// <summary>
        /// Seed debugging flag.
        /// </summary>
        public bool SeedDebugEnabled
        {
            get { return _seedDebugEnabled; }
            set { _seedDebugEnabled = value; }
        }

        private bool _verboseValidationErrorsEnabled;
        /// <summary>
        /// Verbose validation errors.
        /// </summary>
        public virtual bool VerboseValidationErrorsEnabled
        {
            get
            {
                return _verboseValidationErrorsEnabled;
            }

            set { _verboseValidationErrorsEnabled = value; }
        }

        #endregion Configuration Settings

        #endregion Public Properties

        #region Public Method(s)

        /// <summary>
        /// Gets constructor fields from configuration.
        /// </summary>
        public void LoadFromConfiguration()
        {
            // Each default here repeats the matching field initializer, so a missing key leaves
            // the property at its constructed value.
            _verboseValidationErrorsEnabled = GetConfigurationValueAsBool("VerboseValidationErrorsEnabled", false);
            // A missing, empty or non-boolean value yields true, which keeps production-only
            // behaviour on by default.
            _environmentIsProduction = GetConfigurationValueAsBool("EnvironmentIsProduction", true);
            _migrateDatabaseOnContextInitialization = GetConfigurationValueAsBool("MigrateDatabaseOnContextInitialization", false);
            _seedDebugEnabled = GetConfigurationValueAsBool("SeedDebugEnabled", false);
        }

        #endregion Public Method(s)

        #region Private Method(s)

        /// <summary>
        /// Retrieves the value for the provided key or the provided default value if the key is not found.
        /// </summary>
        /// <param name="settingsKey">
        /// Key value for desired value.
        /// </param>
        /// <param name="defaultValue">
        /// Value to use if key is not found.
        /// </param>
        /// <returns>
        /// Value for provided key or default value if key not found.
        /// </returns>
        private string GetConfigurationValue(string settingsKey, string defaultValue)
        {
            // A missing key gives null, which the ?? turns into the default; any exception reading
            // settings also falls back to the default.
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
        /// Retrieves the value for the provided key as a boolean or the provided default value if the key is not found.
        /// </summary>
        /// <param name="settingsKey">
        /// Key value for desired value.
        /// </param>
        /// <param name="defaultValue">
        /// Value to use if key is not found.
        /// </param>
        /// <returns>
        /// Value for provided key or default value if key not found.
        /// </returns>
        private bool GetConfigurationValueAsBool(string settingsKey, bool defaultValue)
        {
            try
            {
                // bool.Parse accepts only "True" or "False" in any case, with surrounding
                // whitespace. A null from a missing key, "1", "yes" or an empty string throws, and
                // the catch returns the default.
                return bool.Parse(ConfigurationManager.AppSettings[settingsKey]);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        #endregion Private Method(s)
    }
}
