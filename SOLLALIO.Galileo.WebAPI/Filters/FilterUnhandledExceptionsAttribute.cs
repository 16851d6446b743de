/*
 * A Web API exception filter. It logs each unhandled action exception at Fatal through NLog, under
 * a logger named after the controller's full type name. When the shared service configuration
 * prevents exception leaks, it answers with a generic 500 instead.
 */
namespace SOLLALIO.Galileo.WebAPI.Filters {
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Web.Http.Filters;
    using NLog;
    
    
    [AttributeUsage(AttributeTargets.All, AllowMultiple=false)]
    public class FilterUnhandledExceptionsAttribute : ExceptionFilterAttribute {
        
        /// <summary>
        /// Created by the first constructed instance and shared by all later ones.
        /// </summary>
        private static SOLLALIO.Galileo.WebAPI.Helpers.ServiceConfiguration serviceConfiguration;
        
        public FilterUnhandledExceptionsAttribute() {
            if ((serviceConfiguration == null)) {
                serviceConfiguration = new SOLLALIO.Galileo.WebAPI.Helpers.ServiceConfiguration(true);
            }
        }
        
        public override void OnException(HttpActionExecutedContext context) {
            // The logger is named after the controller and kept in a local, as requests run concurrently
            Logger logger;
            try {
                // If reaching the controller throws, for instance when there is no controller
                // context, the catch falls back to this filter class's logger, so finding a logger
                // never aborts the filter.
                logger = LogManager.GetLogger(context.ActionContext.ControllerContext.Controller.GetType().FullName);
                if ((logger == null)) {
                    logger = LogManager.GetCurrentClassLogger();
                }
            }
            catch (Exception) {
                logger = LogManager.GetCurrentClassLogger();
            }
            logger.Fatal(context.Exception, "Unhandled exception occurred.");
            // The exception is logged before this check, so it is recorded either way. Without
            // leak prevention, the response stays unset.
            if (serviceConfiguration.PreventExceptionLeak) {
                context.Response = new HttpResponseMessage() {
                    StatusCode = HttpStatusCode.InternalServerError, Content = new StringContent(" Please try again later or contact your system administrator."), ReasonPhrase = "Internal Server Error"};
            }
        }
    }
}
