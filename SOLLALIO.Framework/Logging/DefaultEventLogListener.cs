/*
 * Writes log entries to the Windows Event Log, registering its source under the configured log on
 * first use. Level is the threshold LogProvider compares entries against before it calls
 * HandleLogEntry. The entry's own level is mapped to an event type, and its text and EventId
 * become the event's message and id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace SOLLALIO.Framework.Logging
{
    public sealed class DefaultEventLogListener : ILogListener, IDisposable
    {
        private const string DefaultLog = "Application";
        /// <summary>
        /// The parameterless constructor uses Critical, so by default only entries whose level
        /// value is at or below Critical pass LogProvider's filter.
        /// </summary>
        private const LogLevel DefaultLevel = LogLevel.Critical;
        private const string DefaultSource = "SOLLALIO.Framework";
        private string _log = DefaultLog;
        private LogLevel _logLevel;
        private string _source = DefaultSource;

        public DefaultEventLogListener()
            : this(DefaultLevel, DefaultSource, DefaultLog)
        { }

        public DefaultEventLogListener(LogLevel level, string source, string log)
        {
            this._logLevel = level;
            this._source = source;
            this._log = log;
        }

        public LogLevel Level
        {
            get
            {
                return this._logLevel;
            }
            set
            {
                this._logLevel = value;
            }
        }

        public string Log
        {
            get
            {
                return this._log;
            }
            set
            {
                this._log = value;
            }
        }

        public string Source
        {
            get
            {
                return this._source;
            }
            set
            {
                this._source = value;
            }
        }

        public void Dispose()
        {

        }

        public void HandleLogEntry(LogEntry logEntry)
        {
            // Both checks run on every entry because Source and Log can be changed after
            // construction.
            if (string.IsNullOrEmpty(this._source))
            {
                throw new InvalidOperationException(
                    "Attempt to log to an unknown or unset event log source.");
            }
            if (string.IsNullOrEmpty(this._log))
            {
                throw new InvalidOperationException(
                    "Attempt to log to an unknown or unset event log name.");
            }
            // EventLog.CreateEventSource needs administrative rights, so without them this call
            // throws and the entry is not written. LogProvider.Log swallows that exception.
            if (!EventLog.SourceExists(this._source))
            {
                EventLog.CreateEventSource(this._source, this._log);
            }
            var message = logEntry.ToString();
            var type = GetEventLogEntryTypeFromLogLevel(logEntry.Level);
            EventLog.WriteEntry(this._source, message, type, logEntry.EventId);
        }

        /// <summary>
        /// Critical and Exception both map to Error. The lookup below turns any level not listed
        /// into Information.
        /// </summary>
        Dictionary<LogLevel, EventLogEntryType> LogLevelMappings
            = new Dictionary<LogLevel, EventLogEntryType>
        {
            { LogLevel.Information, EventLogEntryType.Information },
            { LogLevel.Warning, EventLogEntryType.Warning },
            { LogLevel.Critical, EventLogEntryType.Error },
            { LogLevel.Exception, EventLogEntryType.Error }
        };

        private EventLogEntryType GetEventLogEntryTypeFromLogLevel(LogLevel logLevel)
        {
            if (this.LogLevelMappings.ContainsKey(logLevel))
            {
                return this.LogLevelMappings[logLevel];
            }
            return EventLogEntryType.Information;
        }
    }
}
