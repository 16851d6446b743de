/*
 * Sets up the shared LogProvider once, when Application_Start calls it through
 * GlobalConfiguration.Configure. Settings are read from appSettings into a static
 * ServiceConfiguration. A text-file listener and a Windows event log listener are always added,
 * and a database listener is added only when DatabaseLoggingEnabled is true. A debug entry
 * announcing that logging is ready is written after all listeners are in place.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Web.Http;
using SOLLALIO.Framework.Logging;
using SOLLALIO.Galileo.WebAPI.Helpers;

namespace SOLLALIO.Galileo.WebAPI
{
    /// <summary>
    /// Class for configuring logging services used throughout the application.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LoggingConfig
    {
        /// <summary>
        /// Configuration object for the service.
        /// </summary>
        static ServiceConfiguration serviceConfig;

        /// <summary>
        /// Configures logging for the service.
        /// </summary>
        public static void Register(HttpConfiguration config)
        {
            // This must be assigned before the listeners are registered, because
            // RegisterTextLogListener reads ApplicationLogPath from it.
            serviceConfig = new ServiceConfiguration();

            RegisterTextLogListener();
            RegisterEventLogListener();

            if (serviceConfig.DatabaseLoggingEnabled)
            {
                RegisterDatabaseLogListener();
            }

            LogProvider.Instance.Log(new LogEntry(LogLevel.Debug, DateTime.UtcNow, "SOLLALIO.Galileo.WebAPI.LoggingConfig", 0,
                                                  "Logging Initialized."));
        }

        /// <summary>
        /// Registers the database log listener.
        /// </summary>
        private static void RegisterDatabaseLogListener()
        {
            var listener = new DatabaseLogListener();
            // Raised from the listener's Debug default so that it handles error level.
            listener.Level = LogLevel.Error;
            LogProvider.Instance.AddListener("SOLLALIO.Galileo.WebAPI.DatabaseLogListener",
                                             listener);
        }

        /// <summary>
        /// Registers the default event log listener.
        /// </summary>
        private static void RegisterEventLogListener()
        {
            var listener = new DefaultEventLogListener(LogLevel.All, "SOLLALIO.Galileo.WebAPI", "Application");

            LogProvider.Instance.AddListener("SOLLALIO.Galileo.WebAPI.EventLogListener",
                                             listener);
        }

        /// <summary>
        /// Registers the default text log listener.
        /// </summary>
        private static void RegisterTextLogListener()
        {
            var listener = new DefaultLogListener("SOLLALIO.Galileo.WebAPI", LogLevel.Debug);
            string logPath = serviceConfig.ApplicationLogPath;

            // With no configured path, the listener keeps whatever file name DefaultLogListener
            // chooses.
            if (!string.IsNullOrWhiteSpace(logPath))
            {
                // A path ending in neither a separator nor .log is treated as a folder: on
                // Windows, D:\logs becomes D:\logs\ here.
                if (!logPath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !logPath.EndsWith(".log"))
                {
                    logPath += System.IO.Path.DirectorySeparatorChar;
                }

                if (!logPath.EndsWith(".log"))
                {
                    // A folder gets a date-named file, for example
                    // D:\logs\SOLLALIO.Galileo.WebAPI_yyyyMMdd.log, using the local date. The name
                    // is set once at registration and is not recomputed afterwards.
                    listener.Filename = logPath + "SOLLALIO.Galileo.WebAPI_" +
                                        DateTime.Now.ToString("yyyyMMdd") + ".log";
                }
                else
                {
                    listener.Filename = logPath;
                }
            }

            LogProvider.Instance.AddListener("SOLLALIO.Galileo.WebAPI.TextLogListener",
                                             listener);
        }
    }
}
