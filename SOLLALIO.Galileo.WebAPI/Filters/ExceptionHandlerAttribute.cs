/*
 * A Web API exception filter. It writes each action exception that reaches it to the framework's
 * LogProvider, using a configured level, source, event id and message. When the shared service
 * configuration asks to prevent exception leaks, it then replaces the response with a generic 500.
 * The two shorter constructors chain into the four-argument one, which fills the properties and
 * creates the shared configuration if none exists yet. OnException reads those properties when an
 * exception arrives.
 */
namespace SOLLALIO.Galileo.WebAPI.Filters {
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Web.Http.Filters;
    
    
    [AttributeUsage(AttributeTargets.All, AllowMultiple=false)]
    public class ExceptionHandlerAttribute : ExceptionFilterAttribute {
        
        /// <summary>
        /// Shared by every instance of this attribute. The first constructor to run creates it and
        /// later ones reuse it, so its PreventExceptionLeak value governs OnException for all of
        /// them.
        /// </summary>
        private static SOLLALIO.Galileo.WebAPI.Helpers.ServiceConfiguration serviceConfiguration;
        
        private int _eventId;
        
        private SOLLALIO.Framework.Logging.LogLevel _logLevel;
        
        private string _message;
        
        private string _source;
        
        /// <summary>
        /// Source-only form: logs at Fatal with event id 999 and a generic message.
        /// </summary>
        public ExceptionHandlerAttribute(string source) : 
                this(SOLLALIO.Framework.Logging.LogLevel.Fatal, source, 999, "An uncaught exception occurred triggering the default exception filter.") {
        }
        
        public ExceptionHandlerAttribute(string source, int eventId, string message) : 
                this(SOLLALIO.Framework.Logging.LogLevel.Fatal, source, eventId, message) {
        }
        
        /// <summary>
        /// Sets the four properties OnException reads, then builds the static configuration only if
        /// no earlier instance has.
        /// </summary>
        public ExceptionHandlerAttribute(SOLLALIO.Framework.Logging.LogLevel logLevel, string source, int eventId, string message) {
            this.LogLevel = logLevel;
            this.Source = source;
            this.EventId = eventId;
            this.Message = message;
            if ((serviceConfiguration == null)) {
                serviceConfiguration = new SOLLALIO.Galileo.WebAPI.Helpers.ServiceConfiguration(true);
            }
        }
        
        /// <summary>
        /// These properties are public and settable, so a usage can also set them by name after the
        /// constructor arguments, for example EventId = 12.
        /// </summary>
        public int EventId {
            get {
                return this._eventId;
            }
            set {
                this._eventId = value;
            }
        }
        
        public SOLLALIO.Framework.Logging.LogLevel LogLevel {
            get {
                return this._logLevel;
            }
            set {
                this._logLevel = value;
            }
        }
        
        public string Message {
            get {
                return this._message;
            }
            set {
                this._message = value;
            }
        }
        
        public string Source {
            get {
                return this._source;
            }
            set {
                this._source = value;
            }
        }
        
        public override void OnException(HttpActionExecutedContext context) {
            string message = this.Message;
            // An empty Message is swapped for a fixed text in this local only, so the property
            // keeps its value for later exceptions.
            if ((message.Length == 0)) {
                message = string.Format("Error encountered during {0}.", "API execution.");
            }
            // Log the error
            SOLLALIO.Framework.Logging.LogProvider.Instance.Log(new SOLLALIO.Framework.Logging.LogEntry(this.LogLevel, System.DateTime.UtcNow, this.Source, this.EventId, message, context.Exception));
            // Logging happens first, so the exception is recorded whether or not it is hidden.
            // With leak prevention on, the client gets a 500 with a generic text. With it off, the
            // response stays unset and Web API's own handling of the exception goes on.
            if (serviceConfiguration.PreventExceptionLeak) {
                context.Response = new HttpResponseMessage() {
                    StatusCode = HttpStatusCode.InternalServerError, Content = new StringContent(" Please try again later or contact your system administrator."), ReasonPhrase = "Internal Server Error"};
            }
        }
    }
}
