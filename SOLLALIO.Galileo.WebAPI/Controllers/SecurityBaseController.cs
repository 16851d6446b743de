/*
 * Gives derived API controllers a way to create a user record from a Windows domain account looked
 * up through Active Directory. Each new instance loads the security settings from configuration
 * and builds the directory helper from them. Every creation path stops with
 * InvalidOperationException when automatic user creation is turned off. The account's directory
 * details are copied onto a new User, which is saved, given default role permissions and then
 * reloaded.
 */
using System;
using System.Web.Http;
using System.Web.Http.Controllers;

using System.DirectoryServices.AccountManagement;
using NLog;
using Newtonsoft.Json;

using SOLLALIO.Galileo.BLL.Security;
using SOLLALIO.Galileo.Config;

namespace SOLLALIO.Galileo.WebAPI.Controllers
{
    public abstract class SecurityBaseController : ApiController
    {
        protected static Logger logger = LogManager.GetCurrentClassLogger();

        protected readonly ActiveDirectoryAuthenticationHelper AuthHelper;
        protected readonly SecurityConfiguration SecurityConfig;

        /// <summary>
        /// Runs for each new controller instance, so the configuration is read again each time one
        /// is built.
        /// </summary>
        public SecurityBaseController()
        {
            SecurityConfig = new SecurityConfiguration(loadFromConfiguration: true);
            AuthHelper = new ActiveDirectoryAuthenticationHelper(SecurityConfig);
        }

        /// <summary>
        /// Create a new user using the currently authenticated Windows domain account of the request
        /// </summary>
        protected User CreateNewUser()
        {
            // The message says the user was not found rather than that creation is disabled.
            if (SecurityConfig.EnableAutomaticUserCreation == false)
            {
                logger.Info("Error creating new user: Auto user creation is disabled.");
                throw new InvalidOperationException("The specified user could not be found.");
            }
            
            // Account name and domain both come from the request's current identity and are then
            // handed to the two-argument overload.
            var identity = AuthHelper.GetCurrentUserIdentity();
            var accountName = AuthHelper.GetIdentityAccountName(identity);
            var domain = AuthHelper.GetIdentityDomain(identity);

            return CreateNewUser(accountName, domain);
        }

        /// <summary>
        /// Tries the domain "NA" first and, on any exception, retries once with "SA"; an exception
        /// from the retry reaches the caller. When creation is disabled, both attempts throw, so
        /// the second InvalidOperationException is the one that escapes.
        /// </summary>
        protected User CreateNewUser(string username)
        {
            User user;
            try
            {
                user = CreateNewUser(username, "NA");
            }
            catch (Exception)
            {
                user = CreateNewUser(username, "SA");
            }
            return user;
        }

        /// <summary>
        /// Create a new user using the specified Windows domain account and domain
        /// </summary>
        protected User CreateNewUser(string username, string domain)
        {
            logger.Debug("Creating new user with username = {0} and domain = {1}", username, domain);
            // The flag is checked again here because this overload can be called directly, not
            // only through the parameterless one.
            if (SecurityConfig.EnableAutomaticUserCreation == false)
            {
                logger.Info("Error creating new user: Auto user creation is disabled.");
                throw new InvalidOperationException("The specified user could not be found.");
            }
            var newUser = new User();

            // Every use of the principal happens inside this block, because it is disposed when
            // the block ends.
            using (var userPrincipal = AuthHelper.GetUserPrincipal(username, domain))
            {
                // Create new user and save to database.
                var userHelper = new UserSecurityHelper(newUser);
                userHelper.ApplyUserPrincipal(userPrincipal);

                // Construct the username.
                if (!string.IsNullOrWhiteSpace(domain) && !string.IsNullOrWhiteSpace(username))
                {
                    // For example, domain "NA" and username "alpha" give "NA\alpha"; if either is
                    // blank, the Username set from the principal is kept.
                    newUser.Username = domain + "\\" + username;
                }

                newUser.FirstLoginDateUTC = DateTime.UtcNow;
                newUser.LastLoginDateUTC = DateTime.UtcNow;

                // Save runs before the role step, and LoadById then re-reads the record by the Id
                // it now holds, so the returned object has the stored details.
                newUser.Save();

                logger.Debug("User saved to database: {0}", JsonConvert.SerializeObject(newUser));

                // Apply default role permissions.
                userHelper.ApplyDefaultRolePermissions();

                // Load details.
                newUser.LoadById(newUser.Id);
                logger.Debug("User details loaded: {0}", JsonConvert.SerializeObject(newUser));
            }

            // Return new user.
            return newUser;
        }
    }
}
