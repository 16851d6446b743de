using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace SOLLALIO.Galileo.Config
{
    [ExcludeFromCodeCoverage]
    public abstract class ConfigurationBase
    {
        #region constructors
        /// <summary>
        /// Loads from configuration by default, so derived parameterless constructors read the
        /// config file on creation.
        /// </summary>
        public ConfigurationBase() : this(true)
        {
        }

        /// <summary>
        /// Passing false leaves every field at its initializer until LoadFromConfiguration is
        /// called.
        /// </summary>
        public ConfigurationBase(bool loadFromConfiguration)
        {
            if (loadFromConfiguration)
            {
                // This virtual call runs before the derived constructor body, so overrides must
                // rely only on fields set by initializers.
                LoadFromConfiguration();
            }
        }
        #endregion constructors

        #region methods

        public abstract void LoadFromConfiguration();

        /// <summary>
        /// Retrieves the specified config value from the active app.config. Returns the specified default value if any errors are encountered when retrieving specified key.
        /// </summary>
        /// <param name="settingsKey">Key name to retrieve from the app.config.</param>
        /// <param name="defaultValue">Default value if ConfigurationManager AppSettings key is not found or returns an empty string</param>
        protected string GetConfigurationValue(string settingsKey, string defaultValue)
        {
            try
            {
                // A key that is absent yields null, which gets the default just like an empty
                // value.
                string value = ConfigurationManager.AppSettings[settingsKey];
                return string.IsNullOrEmpty(value) ? defaultValue : value;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Simple helper method to cast the string retrieved from the config file as an boolean value,
        /// Returns the specified default value if any errors are encountered when retrieving specified key.
        /// </summary>
        protected bool GetConfigurationValueAsBool(string settingsKey, bool defaultValue)
        {
            try
            {
                // A missing key passes null, and text such as "1" or "yes" is not accepted. Both
                // throw and fall back to the default. "true" and "FALSE" in any case, with
                // surrounding spaces, parse.
                return Boolean.Parse(ConfigurationManager.AppSettings[settingsKey]);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }



        #endregion methods
    }
}
