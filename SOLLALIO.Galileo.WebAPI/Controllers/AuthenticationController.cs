/*
 * Web API endpoints under api/auth that make sure a user record exists in the security store and
 * carries its default role permissions. The three ApplyDefaultSecurity overloads find the current
 * user or a named user, create it through CreateNewUser when it is absent, and otherwise pass it
 * to UserSecurityHelper.ApplyDefaultRolePermissions. The Register and Refresh actions resolve a
 * directory UserPrincipal through AuthHelper, copy it onto a User through the helper, save the
 * user, and then apply the default permissions. Each Async action runs its synchronous counterpart
 * through Task.Run. The synchronous actions catch their own exceptions, log them with a numeric
 * event code and answer 400 Bad Request with a generic message.
 */
namespace SOLLALIO.Galileo.WebAPI.Controllers {
    using System;
    using System.Data;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using System.Web.Http.Description;
    using System.Net;
    using System.Net.Http;
    using System.DirectoryServices.AccountManagement;
    
    
    /// <summary>
    /// Every action requires an authenticated caller. Each action also carries its own
    /// ExceptionHandler attribute with its own event code and route text next to this class-level
    /// one.
    /// </summary>
    [System.Web.Http.AuthorizeAttribute()]
    [System.Web.Http.RoutePrefixAttribute("api/auth")]
    [SOLLALIO.Galileo.WebAPI.Filters.ExceptionHandler("SOLLALIO.Galileo.WebAPI.Controllers.AuthenticationController", 1000, "Exception occurred in the AuthenticationController - /api/auth")]
    public class AuthenticationController : SecurityBaseController {
        
        private const string _className = "SOLLALIO.Galileo.WebAPI.Controllers.AuthenticationController";
        
        protected static NLog.Logger nlogLogger = NLog.LogManager.GetCurrentClassLogger();
        
        public AuthenticationController() {
        }
        
        /// <summary>
        /// Works on the caller's own account: User.CurrentUser() supplies the user, and a missing
        /// or unsaved user is first created through CreateNewUser. Default role permissions are
        /// then applied, and the response is 200 with no body.
        /// </summary>
        [System.Web.Http.HttpGetAttribute()]
        [System.Web.Http.RouteAttribute("ApplyDefaultSecurity")]
        [SOLLALIO.Galileo.WebAPI.Filters.ExceptionHandler("SOLLALIO.Galileo.WebAPI.Controllers.AuthenticationController", 1020, "Exception occurred while applying default security - /api/auth/ApplyDefaultSecurity")]
        public System.Web.Http.IHttpActionResult ApplyDefaultSecurity() {
            try {
                SOLLALIO.Galileo.BLL.Security.User user = SOLLALIO.Galileo.BLL.Security.User.CurrentUser();
                // An Id of zero or less marks a user that has no stored record yet, for example a
                // fresh instance with Id 0. Such a user is replaced by a newly created one before
                // permissions are applied.
                if (((user == null) 
                            || (user.Id <= 0))) {
                    user = this.CreateNewUser();
                }
                BLL.Security.UserSecurityHelper secHelper = new BLL.Security.UserSecurityHelper(user);
                secHelper.ApplyDefaultRolePermissions();
                return this.Ok();
            }
            catch (System.Exception ex) {
                // The exception is logged as Fatal with event 1021 and then swallowed, so control
                // falls out of the catch to the BadRequest below.
                Framework.Logging.LogProvider.Instance.Log(new Framework.Logging.LogEntry(Framework.Logging.LogLevel.Fatal, System.DateTime.UtcNow, this.GetType().FullName, 1021, string.Format("Error encountered during {0}.", "the application of default permission(s) to the specified user"), ex));
            }
            // Only reached after the catch has run, because every path through the try returns Ok.
            return this.BadRequest((string.Format("Error encountered during {0}.", "the application of default permission(s) to the specified user") + " Please try again later or contact your system administrator."));
        }
        
        /// <summary>
        /// Applies defaults to a named user rather than the caller. LoadByUsername signals a
        /// missing user with RecordNotFoundException. In that case the user is created from the
        /// bare username and the method returns Ok at once, without calling
        /// ApplyDefaultRolePermissions in this method.
        /// </summary>
        [System.Web.Http.HttpGetAttribute()]
        [System.Web.Http.RouteAttribute("ApplyDefaultSecurity/{username}")]
        [SOLLALIO.Galileo.WebAPI.Filters.ExceptionHandler("SOLLALIO.Galileo.WebAPI.Controllers.AuthenticationController", 1030, "Exception occurred while applying default security - /api/auth/ApplyDefaultSecurity/{username}")]
        public System.Web.Http.IHttpActionResult ApplyDefaultSecurity(string username) {
            try {
                SOLLALIO.Galileo.BLL.Security.User user = new BLL.Security.User();
                try {
                    user.LoadByUsername(username);
                }
                catch (Framework.RecordNotFoundException) {
                    user = this.CreateNewUser(username);
                    return this.Ok();
                }
                // Only reached when the load succeeded, so the helper wraps an existing stored
                // user.
                BLL.Security.UserSecurityHelper secHelper = new BLL.Security.UserSecurityHelper(user);
                secHelper.ApplyDefaultRolePermissions();
                return this.Ok();
            }
            catch (System.Exception ex) {
                Framework.Logging.LogProvider.Instance.Log(new Framework.Logging.LogEntry(Framework.Logging.LogLevel.Fatal, System.DateTime.UtcNow, this.GetType().FullName, 1031, string.Format("Error encountered during {0}.", "the application of default permission(s) to the specified user"), ex));
            }
            // Reached only through the catch above, which logs event 1031; any exception other
            // than RecordNotFoundException ends up here.
            return this.BadRequest((string.Format("Error encountered during {0}.", "the application of default permission(s) to the specified user") + " Please try again later or contact your system administrator."));
        }
        
        /// <summary>
        /// Domain-qualified variant. Event codes 1030 and 1031 are the same as in the username-only
        /// overload, so logs do not tell these two routes apart.
        /// </summary>
        [System.Web.Http.HttpGetAttribute()]
        [System.Web.Http.RouteAttribute("ApplyDefaultSecurity/{domain}/{username}")]
        [SOLLALIO.Galileo.WebAPI.Filters.ExceptionHandler("SOLLALIO.Galileo.WebAPI.Controllers.AuthenticationController", 1030, "Exception occurred while applying default security - /api/auth/ApplyDefaultSecurity/{domain}/{username}")]
        public System.Web.Http.IHttpActionResult ApplyDefaultSecurity(string domain, string username) {
            try {
                // The lookup key is built as domain backslash username. For example, domain "CORP"
                // and username "jsmith" give "CORP\jsmith", while a null, empty or whitespace
                // domain leaves the key as "jsmith".
                string qualifiedUsername = username;
                if ((string.IsNullOrWhiteSpace(domain) == false)) {
                    qualifiedUsername = (domain + ("\\" + username));
                }
                SOLLALIO.Galileo.BLL.Security.User user = new BLL.Security.User();
                try {
                    user.LoadByUsername(qualifiedUsername);
                }
                catch (Framework.RecordNotFoundException) {
                    // The lookup uses the qualified name, but creation receives username and
                    // domain as separate arguments, so CreateNewUser gets the unjoined parts.
                    user = this.CreateNewUser(username, domain);
                    return this.Ok();
                }
                BLL.Security.UserSecurityHelper secHelper = new BLL.Security.UserSecurityHelper(user);
                secHelper.ApplyDefaultRolePermissions();
                return this.Ok();
            }
            catch (System.Exception ex) {
                Framework.Logging.LogProvider.Instance.Log(new Framework.Logging.LogEntry(Framework.Logging.LogLevel.Fatal, System.DateTime.UtcNow, this.GetType().FullName, 1031, string.Format("Error encountered during {0}.", "the application of default permission(s) to the specified user"), ex));
            }
            return this.BadRequest((string.Format("Error encountered during {0}.", "the application of default permission(s) to the specified user") + " Please try again later or contact your system administrator."));
        }
        
        /// <summary>
        /// Runs the parameterless overload on a thread-pool thread. The synchronous method already
        /// turns its exceptions into a BadRequest result, so the task normally completes with a
        /// result rather than faulting.
        /// </summary>
        [System.Web.Http.HttpGetAttribute()]
        [System.Web.Http.RouteAttribute("ApplyDefaultSecurityAsync")]
        [SOLLALIO.Galileo.WebAPI.Filters.ExceptionHandler("SOLLALIO.Galileo.WebAPI.Controllers.AuthenticationController", 1020, "Exception occurred while applying default security - /api/auth/ApplyDefaultSecurityAsync")]
        public Task<System.Web.Http.IHttpActionResult> ApplyDefaultSecurityAsync() {
            return Task.Run<System.Web.Http.IHttpActionResult>(() => {
                return this.ApplyDefaultSecurity();
            }
            );
        }
        
        /// <summary>
        /// Thread-pool wrapper for the username overload; the result and error handling are those
        /// of ApplyDefaultSecurity(username).
        /// </summary>
        [System.Web.Http.HttpGetAttribute()]
        [System.Web.Http.RouteAttribute("ApplyDefaultSecurityAsync/{username}")]
        [SOLLALIO.Galileo.WebAPI.Filters.ExceptionHandler("SOLLALIO.Galileo.WebAPI.Controllers.AuthenticationController", 1030, "Exception occurred while applying default security - /api/auth/ApplyDefaultSecurityAsync/{username}")]
        public Task<System.Web.Http.IHttpActionResult> ApplyDefaultSecurityAsync(string username) {
            return Task.Run<System.Web.Http.IHttpActionResult>(() => {
                return this.ApplyDefaultSecurity(username);
            }
            );
        }
        
        /// <summary>
        /// Thread-pool wrapper for the domain and username overload; the Ok and BadRequest outcomes
        /// come unchanged from the synchronous method.
        /// </summary>
        [System.Web.Http.HttpGetAttribute()]
        [System.Web.Http.RouteAttribute("ApplyDefaultSecurityAsync/{domain}/{username}")]
        [SOLLALIO.Galileo.WebAPI.Filters.ExceptionHandler("SOLLALIO.Galileo.WebAPI.Controllers.AuthenticationController", 1030, "Exception occurred while applying default security - /api/auth/ApplyDefaultSecurityAsync/{domain}/{username}")]
        public Task<System.Web.Http.IHttpActionResult> ApplyDefaultSecurityAsync(string domain, string username) {
            return Task.Run<System.Web.Http.IHttpActionResult>(() => {
                return this.ApplyDefaultSecurity(domain, username);
            }
            );
        }
        
        /// <summary>
        /// Re-reads a stored user's directory data and re-applies default permissions. The request
        /// body is used only to validate the id; the fields written come from the store and the
        /// directory, and the refreshed user is returned in WebSafeUser form.
        /// </summary>
        [System.Web.Http.HttpPutAttribute()]
        [System.Web.Http.RouteAttribute("Refresh/{id:int}")]
        [ResponseType(typeof(BLL.Security.WebSafeUser))]
        [SOLLALIO.Galileo.WebAPI.Filters.ExceptionHandler("SOLLALIO.Galileo.WebAPI.Controllers.AuthenticationController", 1050, "Exception occurred while while refreshing user- /api/auth/Refresh/{id}")]
        public System.Web.Http.IHttpActionResult RefreshUser(int id, SOLLALIO.Galileo.BLL.Security.WebSafeUser userData) {
            try {
                // Model binding errors are checked first and returned as the ModelState itself, so
                // the caller sees the binding errors; event 1051 is logged.
                if ((this.ModelState.IsValid == false)) {
                    Framework.Logging.LogProvider.Instance.Log(new Framework.Logging.LogEntry(Framework.Logging.LogLevel.Warn, System.DateTime.UtcNow, this.GetType().FullName, 1051, string.Format("Error encountered during {0}.", "the refresh of user with an invalid model state")));
                    return this.BadRequest(this.ModelState);
                }
                // The body id must match the route id. For example, PUT Refresh/42 with a body Id
                // of 7, or with no body at all, is rejected with 400 and event 1052.
                if (((userData == null) 
                            || (userData.Id != id))) {
                    Framework.Logging.LogProvider.Instance.Log(new Framework.Logging.LogEntry(Framework.Logging.LogLevel.Warn, System.DateTime.UtcNow, this.GetType().FullName, 1052, string.Format("Error encountered during {0}.", "the refresh of user with an invalid user identifier")));
                    return this.BadRequest("The specified user could not be found. Please try again later or contact your system administrator.");
                }
                SOLLALIO.Galileo.BLL.Security.User user = new BLL.Security.User();
                // The helper is built around this User instance before LoadById fills it, and it
                // is used afterwards on the loaded data.
                BLL.Security.UserSecurityHelper secHelper = new BLL.Security.UserSecurityHelper(user);
                user.LoadById(id);
                // The principal is looked up by the username held in the store, not by anything in
                // the body. The using block disposes the principal once its values have been
                // copied onto the user.
                using (UserPrincipal principal = AuthHelper.GetUserPrincipal(user.Username)) {
                    secHelper.ApplyUserPrincipal(principal);
                }
                // The directory data is saved before ApplyDefaultRolePermissions runs, so the
                // permissions are applied after the refreshed record is stored.
                user.Save();
                secHelper.ApplyDefaultRolePermissions();
                return this.Ok(user.ToWebSafeUser());
            }
            catch (Exception ex) {
                // Unlike the ApplyDefaultSecurity actions, this catch returns its BadRequest
                // directly after logging event 1053.
                Framework.Logging.LogProvider.Instance.Log(new Framework.Logging.LogEntry(Framework.Logging.LogLevel.Fatal, System.DateTime.UtcNow, this.GetType().FullName, 1053, string.Format("Error encountered during {0}.", "the refresh of user data"), ex));
                return this.BadRequest((string.Format("Error encountered during {0}.", "the refresh of user data") + " Please try again later or contact your system administrator."));
            }
        }
        
        /// <summary>
        /// Thread-pool wrapper around RefreshUser with the same id and body; validation and error
        /// results come from RefreshUser.
        /// </summary>
        [System.Web.Http.HttpPutAttribute()]
        [System.Web.Http.RouteAttribute("RefreshAsync/{id:int}")]
        [ResponseType(typeof(BLL.Security.WebSafeUser))]
        [SOLLALIO.Galileo.WebAPI.Filters.ExceptionHandler("SOLLALIO.Galileo.WebAPI.Controllers.AuthenticationController", 1050, "Exception occurred while while refreshing user- /api/auth/RefreshUserAsync/{id}")]
        public Task<System.Web.Http.IHttpActionResult> RefreshUserAsync(int id, SOLLALIO.Galileo.BLL.Security.WebSafeUser userData) {
            return Task.Run<System.Web.Http.IHttpActionResult>(() => {
                return this.RefreshUser(id, userData);
            }
            );
        }
        
        /// <summary>
        /// Registers a user from a username alone. Both a missing username and an existing username
        /// get the same 400 message, each with its own warning code (1041 or 1042). Every other
        /// field comes from the directory principal.
        /// </summary>
        [System.Web.Http.HttpPostAttribute()]
        [ResponseType(typeof(BLL.Security.WebSafeUser))]
        [System.Web.Http.RouteAttribute("Register/{username}")]
        [SOLLALIO.Galileo.WebAPI.Filters.ExceptionHandler("SOLLALIO.Galileo.WebAPI.Controllers.AuthenticationController", 1040, "Exception occurred while registering user by username- /api/auth/Register/{username}")]
        public System.Web.Http.IHttpActionResult RegisterByUsername(string username) {
            try {
                if (string.IsNullOrEmpty(username)) {
                    Framework.Logging.LogProvider.Instance.Log(new Framework.Logging.LogEntry(Framework.Logging.LogLevel.Warn, System.DateTime.UtcNow, this.GetType().FullName, 1041, "Attempt to register a new user without providing a username or where the identifier has been set."));
                    return this.BadRequest("Invalid user specified or the user already exists. Please try again later or contact your system administrator.");
                }
                BLL.Security.UserCollection userColl = new BLL.Security.UserCollection();
                // The duplicate check runs before any directory lookup, so a repeated registration
                // neither queries the directory nor saves anything.
                if (userColl.UsernameExists(username)) {
                    Framework.Logging.LogProvider.Instance.Log(new Framework.Logging.LogEntry(Framework.Logging.LogLevel.Warn, System.DateTime.UtcNow, this.GetType().FullName, 1042, "Invalid user specified or the user already exists."));
                    return this.BadRequest("Invalid user specified or the user already exists. Please try again later or contact your system administrator.");
                }
                SOLLALIO.Galileo.BLL.Security.User user = new BLL.Security.User();
                BLL.Security.UserSecurityHelper secHelper = new BLL.Security.UserSecurityHelper(user);
                using (UserPrincipal principal = AuthHelper.GetUserPrincipal(username)) {
                    secHelper.ApplyUserPrincipal(principal);
                }
                // FirstLoginDateUTC and LastLoginDateUTC are set from two separate UtcNow reads,
                // so they can differ by a few ticks.
                user.FirstLoginDateUTC = System.DateTime.UtcNow;
                user.LastLoginDateUTC = System.DateTime.UtcNow;
                user.Save();
                // Default permissions are applied only after Save, on the same User instance,
                // which has now been stored.
                secHelper.ApplyDefaultRolePermissions();
                return this.Ok(user.ToWebSafeUser());
            }
            catch (System.Exception ex) {
                // Every failure after the checks, including a failed directory lookup or save, is
                // logged as event 1043 and answered with a shorter message than the other actions
                // use.
                Framework.Logging.LogProvider.Instance.Log(new Framework.Logging.LogEntry(Framework.Logging.LogLevel.Fatal, System.DateTime.UtcNow, this.GetType().FullName, 1043, "Error encountered during new user registration.", ex));
                return this.BadRequest("There was an error attempting to register the specified username.");
            }
        }
        
        /// <summary>
        /// Thread-pool wrapper around RegisterByUsername; the validation and BadRequest behaviour
        /// are unchanged.
        /// </summary>
        [System.Web.Http.HttpPostAttribute()]
        [ResponseType(typeof(BLL.Security.WebSafeUser))]
        [System.Web.Http.RouteAttribute("RegisterAsync/{username}")]
        [SOLLALIO.Galileo.WebAPI.Filters.ExceptionHandler("SOLLALIO.Galileo.WebAPI.Controllers.AuthenticationController", 1040, "Exception occurred while registering user by username- /api/auth/RegisterByUsernameAsync/{username}")]
        public Task<System.Web.Http.IHttpActionResult> RegisterByUsernameAsync(string username) {
            return Task.Run<System.Web.Http.IHttpActionResult>(() => {
                return this.RegisterByUsername(username);
            }
            );
        }
        
        /// <summary>
        /// Registers a user from a WebSafeUser body. The body must be non-null, must name a
        /// username and must not carry a positive Id. For example, Id 5 is rejected as an existing
        /// user, while Id 0 or below is accepted.
        /// </summary>
        [System.Web.Http.HttpPostAttribute()]
        [ResponseType(typeof(BLL.Security.WebSafeUser))]
        [System.Web.Http.RouteAttribute("Register")]
        [SOLLALIO.Galileo.WebAPI.Filters.ExceptionHandler("SOLLALIO.Galileo.WebAPI.Controllers.AuthenticationController", 1010, "Exception occurred while registering user - /api/auth/Register")]
        public System.Web.Http.IHttpActionResult RegisterUser(SOLLALIO.Galileo.BLL.Security.WebSafeUser userData) {
            try {
                if ((userData == null)) {
                    Framework.Logging.LogProvider.Instance.Log(new Framework.Logging.LogEntry(Framework.Logging.LogLevel.Warn, System.DateTime.UtcNow, this.GetType().FullName, 1011, "Attempt to register a new user without providing a username or where the identifier has been set."));
                    return this.BadRequest("User data cannot be null.");
                }
                if ((string.IsNullOrEmpty(userData.Username) 
                            || (userData.Id > 0))) {
                    Framework.Logging.LogProvider.Instance.Log(new Framework.Logging.LogEntry(Framework.Logging.LogLevel.Warn, System.DateTime.UtcNow, this.GetType().FullName, 1012, "Attempt to register a new user without providing a username or where the identifier has been set."));
                    return this.BadRequest("Invalid user specified or the user already exists.");
                }
                BLL.Security.UserCollection userColl = new BLL.Security.UserCollection();
                // The username uniqueness check runs before the directory is queried, so a
                // duplicate never creates or saves anything.
                if (userColl.UsernameExists(userData.Username)) {
                    Framework.Logging.LogProvider.Instance.Log(new Framework.Logging.LogEntry(Framework.Logging.LogLevel.Warn, System.DateTime.UtcNow, this.GetType().FullName, 1013, "Attempt to register a new user with an existing users username."));
                    return this.BadRequest("Invalid user specified or the user already exists.");
                }
                SOLLALIO.Galileo.BLL.Security.User user = new BLL.Security.User();
                BLL.Security.UserSecurityHelper secHelper = new BLL.Security.UserSecurityHelper(user);
                // The directory principal is needed on both branches below: with
                // ForceUserPrincipalResolution it supplies every field, and without it it still
                // supplies the email address and account name.
                using (UserPrincipal principal = AuthHelper.GetUserPrincipal(userData.Username)) {
                    // When the setting is on, the helper copies everything from the principal and
                    // the body's values are ignored apart from the username used for the lookup.
                    if (SecurityConfig.ForceUserPrincipalResolution) {
                        secHelper.ApplyUserPrincipal(principal);
                        user.Save();
                    }
                    else {
                        // When the setting is off, the username, friendly name and IsActive come
                        // from the body; the email address comes from the directory, and the
                        // provider is fixed to ActiveDirectory. This branch sets both login
                        // timestamps itself, while the other branch leaves them to
                        // ApplyUserPrincipal.
                        user.Username = userData.Username;
                        user.FriendlyName = userData.FriendlyName;
                        user.EmailAddress = principal.EmailAddress;
                        user.IsActive = userData.IsActive;
                        user.FirstLoginDateUTC = System.DateTime.UtcNow;
                        user.LastLoginDateUTC = System.DateTime.UtcNow;
                        user.AuthenticationProviderType = SOLLALIO.Galileo.BLL.Security.AuthenticationProviderType.ActiveDirectory;
                        // SamAccountName is stored as the provider identifier, which ties the
                        // record to its directory account independently of the username taken from
                        // the body.
                        user.AuthenticationProviderIdentifier = principal.SamAccountName;
                        user.Save();
                    }
                }
                // Runs after either branch has saved, so both paths end with the same default
                // permissions applied to the stored user.
                secHelper.ApplyDefaultRolePermissions();
                return this.Ok(user.ToWebSafeUser());
            }
            catch (Exception ex) {
                // Logged as event 1014; every exception thrown after validation, such as a failed
                // lookup or save, gives this same 400 response.
                Framework.Logging.LogProvider.Instance.Log(new Framework.Logging.LogEntry(Framework.Logging.LogLevel.Fatal, System.DateTime.UtcNow, this.GetType().FullName, 1014, string.Format("Error encountered during {0}.", "the registration of a new user"), ex));
                return this.BadRequest((string.Format("Error encountered during {0}.", "the registration of a new user") + " Please try again later or contact your system administrator."));
            }
        }
        
        /// <summary>
        /// Thread-pool wrapper around RegisterUser with the same body.
        /// </summary>
        [System.Web.Http.HttpPostAttribute()]
        [ResponseType(typeof(BLL.Security.WebSafeUser))]
        [System.Web.Http.RouteAttribute("RegisterAsync")]
        [SOLLALIO.Galileo.WebAPI.Filters.ExceptionHandler("SOLLALIO.Galileo.WebAPI.Controllers.AuthenticationController", 1010, "Exception occurred while registering user - /api/auth/RegisterUserAsync")]
        public Task<System.Web.Http.IHttpActionResult> RegisterUserAsync(SOLLALIO.Galileo.BLL.Security.WebSafeUser userData) {
            return Task.Run<System.Web.Http.IHttpActionResult>(() => {
                return this.RegisterUser(userData);
            }
            );
        }
        
        /// <summary>
        /// Re-applies default role permissions to every active user. Besides authentication, it
        /// requires the Global_WriteAllControl privilege. The response body is the text of a
        /// Benchmark that times the whole pass.
        /// </summary>
        [System.Web.Http.HttpGetAttribute()]
        [System.Web.Http.RouteAttribute("ResetUserSecurity")]
        [SOLLALIO.Galileo.WebAPI.Filters.ExceptionHandler("SOLLALIO.Galileo.WebAPI.Controllers.AuthenticationController", 1060, "Exception occurred while reseting user security - /api/auth/ResetUserSecurity")]
        [SOLLALIOAppsAuthorize(BLL.Security.PrivilegeOptions.Global_WriteAllControl)]
        public System.Web.Http.IHttpActionResult ResetUserSecurity() {
            try {
                Framework.Profiling.Benchmark bm = new Framework.Profiling.Benchmark("ResetUserSecurity Runtime");
                bm.Start();
                SOLLALIO.Galileo.BLL.Security.UserCollection userColl = new SOLLALIO.Galileo.BLL.Security.UserCollection();
                // Only users with IsActive true are loaded, so inactive users keep whatever
                // permissions they already have.
                userColl.Load(u => u.IsActive == true);
                // Users are processed one at a time. An exception on any user stops the loop, and
                // users already handled keep their new permissions while the rest are untouched;
                // the caller then gets a 400.
                foreach (SOLLALIO.Galileo.BLL.Security.User user in userColl) {
                    BLL.Security.UserSecurityHelper secHelp = new SOLLALIO.Galileo.BLL.Security.UserSecurityHelper(user);
                    secHelp.ApplyDefaultRolePermissions();
                }
                bm.Stop();
                // The body is the Benchmark's ToString text, taken after Stop, so it covers the
                // load and the whole loop.
                return this.Ok(bm.ToString());
            }
            catch (Exception ex) {
                Framework.Logging.LogProvider.Instance.Log(new Framework.Logging.LogEntry(Framework.Logging.LogLevel.Fatal, System.DateTime.UtcNow, this.GetType().FullName, 1064, string.Format("Error encountered during {0}.", "reseting of user security."), ex));
                return this.BadRequest((string.Format("Error encountered during {0}.", "the reset of user security.") + " Please try again later or contact your system administrator."));
            }
        }
    }
}
