using System;

namespace SOLLALIO.Framework.Logging
{
    /// <summary>
    /// Contract for listening log messages from the Log helper.
    /// </summary>
    public interface ILogListener : IDisposable
    {
        /// <summary>
        /// Gets or sets the log level for this listener.
        /// </summary>
        LogLevel Level { get; set; }

        /// <summary>
        /// Handles the log entry from the log.
        /// </summary>
        /// <param name="logEntry">The log entry.</param>
        void HandleLogEntry(LogEntry logEntry);
    }
}
