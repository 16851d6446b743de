/*
 * A Web API action filter, run before the action, that rejects requests with null action arguments
 * or an invalid model state. Null arguments are logged by name and, when the shared service
 * configuration prevents exception leaks, answered with 400 "All parameters are required.". An
 * invalid model state is logged as JSON and always answered with 400 listing the distinct error
 * texts. Both checks run in turn, so the second response replaces the first when both apply.
 */
namespace SOLLALIO.Galileo.WebAPI.Filters {
    using System;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Web.Http.Controllers;
    using System.Web.Http.Filters;
    using System.Web.Http.ModelBinding;
    using NLog;
    using Newtonsoft.Json;
    using SOLLALIO.Framework;
    
    
    public class ValidateModelAttribute : ActionFilterAttribute {
        
        private static bool _isRequiredField = true;
        
        /// <summary>
        /// Created by the first constructed instance and shared by all later ones.
        /// </summary>
        private static SOLLALIO.Galileo.WebAPI.Helpers.ServiceConfiguration serviceConfiguration = null;
        
        /// <summary>
        /// One logger field for all instances and requests. The null-argument branch resets it to
        /// the current controller's logger each time that branch runs.
        /// </summary>
        private static Logger _logger;
        
        public ValidateModelAttribute() : 
                this(string.Empty, true) {
        }
        
        public ValidateModelAttribute(string loggerName, bool isRequired=true) {
            if ((serviceConfiguration == null)) {
                serviceConfiguration = new SOLLALIO.Galileo.WebAPI.Helpers.ServiceConfiguration(true);
            }
            _isRequiredField = isRequired;
        }
        
        public override void OnActionExecuting(HttpActionContext actionContext) {
            // Example: arguments id = 5 and dto = null log "dto". Setting Response here keeps the
            // action from running. With leak prevention off, the action still runs and receives
            // the null.
            if (actionContext.ActionArguments.Any(v => v.Value == null)) {
                RecordValidationException ex = new RecordValidationException("All parameters are required.");
                var nullParams = actionContext.ActionArguments.Where(v => v.Value == null);
                // Logger might be a static logger, the controller mighy have a logger configured with its details
                try {
                    // If reaching the controller throws, the catch falls back to this filter
                    // class's logger.
                    _logger = LogManager.GetLogger(actionContext.ControllerContext.Controller.GetType().FullName);
                    if ((_logger == null)) {
                        _logger = LogManager.GetCurrentClassLogger();
                    }
                }
                catch (Exception) {
                    _logger = LogManager.GetCurrentClassLogger();
                }
                _logger.Error(ex, "One or more method object parameters were null: {0}", string.Join(", ", nullParams.Select(x => x.Key)));
                if (serviceConfiguration.PreventExceptionLeak) {
                    actionContext.Response = actionContext.Request.CreateResponse(HttpStatusCode.BadRequest, ex.Message);
                }
            }
            // Unlike the null-argument branch, this response is set whether or not leak prevention
            // is on.
            if (!actionContext.ModelState.IsValid) {
                // Handle model errors
                var modelErrors = new System.Collections.Generic.HashSet<string>();
                ModelStateDictionary modelState = actionContext.ModelState;
                foreach (var kv in modelState) {
                    // Takes both the error message and the exception message of each error. The
                    // HashSet keeps one copy of a text reported by several fields, so two fields
                    // failing with the same message list it once.
                    foreach (var error in kv.Value.Errors) {
                        if (!string.IsNullOrWhiteSpace(error.ErrorMessage)) {
                            modelErrors.Add(error.ErrorMessage);
                        }
                        if (((error.Exception != null) 
                                    && !string.IsNullOrWhiteSpace(error.Exception.Message))) {
                            modelErrors.Add(error.Exception.Message);
                        }
                    }
                }
                // Format error message
                string errorMessage = string.Format("The request is invalid: {0}", string.Join(", ", modelErrors));
                var ex = new RecordValidationException(errorMessage);
                // Reuses whatever logger the static field already holds, which may be named after
                // a controller from an earlier request. Only when the field is null does it use
                // this class's logger.
                if ((_logger == null)) {
                    _logger = LogManager.GetCurrentClassLogger();
                }
                // The whole ModelStateDictionary is serialized into the log entry. The client gets
                // only the joined error texts.
                _logger.Error(ex, "Invalid model state: {0}", JsonConvert.SerializeObject(modelState));
                // Create error response
                actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest, errorMessage);
            }
        }
    }
}
