/*
 * Carries one log record (level, time, source, event id, message and optional exception) and
 * formats it as the text the listeners write. The shorter constructors chain to the full one,
 * filling the timestamp with the current UTC time and the exception with null.
 */
using System;

namespace SOLLALIO.Framework.Logging
{
    public class LogEntry
    {
        public LogEntry() { }

        /// <summary>
        /// Stamps UtcNow. The other constructors keep the timestamp they are given, and ToString
        /// prints it without converting its Kind.
        /// </summary>
        public LogEntry(LogLevel level, string source, int eventId, string message)
            : this(level, System.DateTime.UtcNow, source, eventId, message)
        { }

        public LogEntry(LogLevel level, DateTime timestamp, string source, int eventId, string message) :
            this(level, timestamp, source, eventId, message, null)
        { }

        public LogEntry(LogLevel level, DateTime timestamp, string source, int eventId, string message, Exception exception)
        {
            this._level = level;
            this._timestamp = timestamp;
            this._source = source;
            this._eventId = eventId;
            this._message = message;
            this._exception = exception;
        }

        private int _eventId;
        private Exception _exception;
        private LogLevel _level;
        private string _message;
        private string _source;
        private DateTime _timestamp;


        public int EventId
        {
            get
            {
                return this._eventId;
            }
            set
            {
                this._eventId = value;
            }
        }

        public Exception Exception
        {
            get
            {
                return this._exception;
            }
            set
            {
                this._exception = value;
            }
        }

        public LogLevel Level
        {
            get
            {
                return this._level;
            }
            set
            {
                this._level = value;
            }
        }

        public string Message
        {
            get
            {
                return this._message;
            }
            set
            {
                this._message = value;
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

        public DateTime Timestamp
        {
            get
            {
                return this._timestamp;
            }
            set
            {
                this._timestamp = value;
            }
        }

        public override string ToString()
        {
            // "HH" is the 24-hour clock, so 01:00 and 13:00 stay apart.
            var timestampFormat = "yyyy-MM-dd HH:mm:ss";
            // The layout is [Level] [timestamp] [source eventId] message, then a space and CRLF,
            // then the exception's message, CRLF and stack trace. Without an exception the text
            // still ends in CRLF, and a level with no enum name prints as [].
            return string.Format("[{0}] [{1}] [{2} {3}] {4} \r\n{5}",
                Enum.GetName(typeof(LogLevel), this._level),
                this._timestamp.ToString(timestampFormat),
                this._source, this._eventId, this._message,
                this._exception != null ? this._exception.Message + "\r\n" + this._exception.StackTrace : string.Empty);
        }
    }
}
