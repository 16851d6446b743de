/*
 * Saves each log entry it receives as a BLL.ApplicationLogEntry record. It tags the record with a
 * session description built from the per-session Guid that Global.asax stores under "Identifier".
 * Outside a request or session, the session part falls back to 'Unknown'. Exception text is cut to
 * at most 2000 characters before saving.
 */
using System;
using SOLLALIO.Framework.Data;
using SOLLALIO.Framework.Logging;

namespace SOLLALIO.Galileo.WebAPI.Helpers
{
    public class DatabaseLogListener : ILogListener
    {
        private LogLevel _level = LogLevel.Debug;

        public LogLevel Level
        {
            get { return _level; }
            set { _level = value; }
        }

        public void Dispose()
        {
        }

        public void HandleLogEntry(LogEntry logEntry)
        {
            var username = "System User";
            var sessionId = string.Empty;

            // Retrieve session identifier.
            try
            {
                username = "'" + username + "'";

                if (System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.Session != null)
                {
                    // Values are wrapped in single quotes, so the 'Unknown' fallback below is
                    // reached only when no session could be read at all.
                    sessionId = "'" + System.Web.HttpContext.Current.Session["Identifier"] + "'";
                }
            }
            catch (Exception)
            {
                // Unable to identify session.
            }

            if (string.IsNullOrWhiteSpace(username))
            {
                username = "'Unknown'";
            }

            if (string.IsNullOrWhiteSpace(sessionId))
            {
                sessionId = "'Unknown'";
            }

            // Save the log entry to the database.
            var logEntryObject = new BLL.ApplicationLogEntry();
            logEntryObject.EventId = logEntry.EventId;
            logEntryObject.Timestamp = logEntry.Timestamp;
            logEntryObject.Source = logEntry.Source;
            logEntryObject.Message = logEntry.Message;
            logEntryObject.Level = (int)logEntry.Level;
            // Example: with session Guid g, this reads { Username : 'System User', Session : 'g'
            // }.
            logEntryObject.SessionDetails = "{ Username : " + username + ", Session : " + sessionId + " }";

            var exceptionText = string.Empty;

            if (logEntry.Exception != null)
            {
                // Message and stack trace are joined as "message : stack"; only the outer
                // exception is recorded, not its inner exceptions.
                exceptionText = String.Format("{0} : {1}", logEntry.Exception.Message,
                                              logEntry.Exception.StackTrace);

                // Limit the error message to 2000 characters
                exceptionText = exceptionText.Substring(0, Math.Min(exceptionText.Length, 2000));
            }

            logEntryObject.Exception = exceptionText;
            logEntryObject.Save();
        }
    }
}
