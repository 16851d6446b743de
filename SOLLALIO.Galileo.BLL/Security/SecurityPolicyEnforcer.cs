using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLLALIO.Galileo.BLL.Security
{
    /// <summary>
    /// A simple class used to prevent users without sufficient privilege from performing various actions in the system.  The 
    /// policies check the privileges granted by the permissions of a user's roles, either system wide or limited to a component type, 
    /// optionally narrowed down by a component code or component identifier.  This class is strongly typed, and provides very commonly accepted 
    /// security enforcement checks.
    /// </summary>
    public class SecurityPolicyEnforcer
    {
        #region Constructors

        /// <summary>
        /// Default constructor for the class.
        /// </summary>
        public SecurityPolicyEnforcer()
        {
        }

        #endregion

        #region Common Properties and Methods

        /// <summary>
        /// Notification to the caller that a security action has not been performed due to one or more of the security policies being enforced.  This can 
        /// be used to raise a status message in the GUI, and then throw an UnauthorizedAccessException after the event has been raised.
        /// </summary>
        public event EventHandler OnUnauthorized;

        #endregion

        #region Methods

        #region BLL / WebSafe User

        /// <summary>
        /// Enforces a defined security policy for the supplied SOLLALIO.Galileo.BLL.Security.User business object .
        /// </summary>
        /// <param name="user">SOLLALIO.Galileo.BLL.Security.User business object to check.</param>
        /// <param name="privilegeOptions">The privilege option (i.e. RWED) being checked.</param>
        /// <param name="componentType">The type of privilege being checked for (i.e. Service or App).</param>
        /// <param name="componentCode">The code of the even for which the privilege applies (i.e. HOL or App level privilege).</param>
        /// <exception cref="UnauthorizedAccessException">Thrown when the supplied user object does not match the requirements of the supplied parameters.</exception>
        public void Enforce(User user, PrivilegeOptions privilegeOptions, SecurableComponentType componentType, string componentCode)
        {
            // Only the username is used, so the user is always loaded again from the store and the
            // state of the passed object plays no part.
            Enforce(user.Username, privilegeOptions, componentType, componentCode);
        }

        /// <summary>
        /// Enforces a defined security policy for the supplied SOLLALIO.Galileo.BLL.Security.WebSafeUser business object .
        /// </summary>
        /// <param name="user">SOLLALIO.Galileo.BLL.Security.WebSafeUser business object to check.</param>
        /// <param name="privilegeOptions">The privilege option (i.e. RWED) being checked.</param>
        /// <param name="componentType">The type of privilege being checked for (i.e. Service or App).</param>
        /// <param name="componentCode">The code of the even for which the privilege applies (i.e. HOL or App level privilege).</param>
        /// <exception cref="UnauthorizedAccessException">Thrown when the supplied user object does not match the requirements of the supplied parameters.</exception>
        public void Enforce(WebSafeUser user, PrivilegeOptions privilegeOptions, SecurableComponentType componentType, string componentCode)
        {
            Enforce(user.Username, privilegeOptions, componentType, componentCode);
        }

        #endregion

        #region Current Session/Component Management

        /// <summary>
        /// Enforces a defined security policy for the currently authenticated user.
        /// </summary>
        /// <param name="privilegeOptions">The privilege option (i.e. RWED) being checked.</param>
        /// <param name="componentType">The type of privilege being checked for (i.e. Service or App).</param>
        /// <param name="componentCode">The code of the even for which the privilege applies (i.e. HOL or App level privilege).</param>
        /// <exception cref="UnauthorizedAccessException">Thrown when the supplied user object does not match the requirements of the supplied parameters.</exception>
        public void Enforce(PrivilegeOptions privilegeOptions, SecurableComponentType componentType, string componentCode)
        {
            //Since it's important that we accurately reflect this usage case to audit, we need to get the username/pass back to the SEL.
            string username = GetCurrentUsername();
            // GetCurrentUsername throws an InvalidOperationException when no name can be resolved,
            // so that case never reaches the username check below.
            Enforce(username, privilegeOptions, componentType, componentCode);
        }

        /// <summary>
        /// Enforces a defined security policy for the supplied username.
        /// </summary>
        /// <param name="username">System identifier of the user to check against (must be a valid user property).</param>
        /// <param name="privilegeOptions">The privilege option (i.e. RWED) being checked.</param>
        /// <param name="componentType">The type of privilege being checked for (i.e. Service or Module).</param>
        /// <param name="componentCode">The code of the even for which the privilege applies (i.e. HOL or App level privilege).</param>
        /// <exception cref="UnauthorizedAccessException">Thrown when the supplied user object does not match the requirements of the supplied parameters.</exception>
        public void Enforce(string username, PrivilegeOptions privilegeOptions, SecurableComponentType componentType, string componentCode)
        {
            // An empty username is refused at once, and OnUnauthorized is not raised for it.
            if (String.IsNullOrEmpty(username))
            {
                throw new UnauthorizedAccessException(SecurityMessages.SecurityUnauthorizedMessage);
            }

            //Get the user account and establish appropriate login, role, and privilege state.
            User user = new User();
            user.LoadByUsername(username);

            //Assume failure first
            bool privilegeAccess = false;
            // Only a loaded, active user with a positive Id is checked. Every other user falls
            // through to the refusal below.
            if (user != null && user.Id > 0 && user.IsActive)
            {
                //1.  User privilege check component/service level
                IEnumerable<UserComponentRole> ucr = user.GetComponentRoles().Where(u => u.ComponentType == componentType);
                // Roles are narrowed first by component type and then by componentCode. The string
                // == comparison is ordinal and case-sensitive.
                foreach (UserComponentRole item in ucr)
                {
                    if (item.ComponentCode == componentCode)
                    {
                        foreach (Permission permission in item.GetRole().GetPermissions())
                        {
                            // Access needs only one shared flag. If Read|Edit is asked for and a
                            // permission has only Edit, access is granted.
                            if ((permission.Privileges & privilegeOptions) != 0)
                            {
                                privilegeAccess = true;
                                // This leaves only the permission loop. Later roles are still
                                // visited, but once the flag is set it is never cleared.
                                break;
                            }

                        }
                    }
                }

            }

            //If we came up false on the check above, notify the UI and throw an UnauthorizedAccessException
            if (!privilegeAccess)
            {
                // The event is raised before the throw, so handlers run before the exception
                // reaches the caller.
                NotifyUnauthorized();
                throw new UnauthorizedAccessException(SecurityMessages.SecurityUnauthorizedMessage);
            }
        }

        /// <summary>
        /// Enforces a defined security policy for the supplied SOLLALIO.Galileo.BLL.Security.User business object .
        /// </summary>
        /// <param name="user">SOLLALIO.Galileo.BLL.Security.User business object to check.</param>
        /// <param name="privilegeOptions">The privilege option (i.e. RWED) being checked.</param>
        /// <param name="componentType">The type of privilege being checked for (i.e. Service or App).</param>
        /// <param name="componentId">The Id of the even for which the privilege applies (i.e. 1 or App level privilege).</param>
        /// <exception cref="UnauthorizedAccessException">Thrown when the supplied user object does not match the requirements of the supplied parameters.</exception>
        public void Enforce(User user, PrivilegeOptions privilegeOptions, SecurableComponentType componentType, int componentId)
        {
            Enforce(user.Username, privilegeOptions, componentType, componentId);
        }

        /// <summary>
        /// Enforces a defined security policy for the supplied SOLLALIO.Galileo.BLL.Security.WebSafeUser business object .
        /// </summary>
        /// <param name="user">SOLLALIO.Galileo.BLL.Security.WebSafeUser business object to check.</param>
        /// <param name="privilegeOptions">The privilege option (i.e. RWED) being checked.</param>
        /// <param name="componentType">The type of privilege being checked for (i.e. Service or App).</param>
        /// <param name="componentId">The Id of the even for which the privilege applies (i.e. 1 or App level privilege).</param>
        /// <exception cref="UnauthorizedAccessException">Thrown when the supplied user object does not match the requirements of the supplied parameters.</exception>
        public void Enforce(WebSafeUser user, PrivilegeOptions privilegeOptions, SecurableComponentType componentType, int componentId)
        {
            Enforce(user.Username, privilegeOptions, componentType, componentId);
        }

        /// <summary>
        /// Enforces a defined security policy for the currently authenticated user.
        /// </summary>
        /// <param name="privilegeOptions">The privilege option (i.e. RWED) being checked.</param>
        /// <param name="componentType">The type of privilege being checked for (i.e. Service or App).</param>
        /// <param name="componentId">The Id of the even for which the privilege applies (i.e. 1 or App level privilege).</param>
        /// <exception cref="UnauthorizedAccessException">Thrown when the supplied user object does not match the requirements of the supplied parameters.</exception>
        public void Enforce(PrivilegeOptions privilegeOptions, SecurableComponentType componentType, int componentId)
        {
            //Since it's important that we accurately reflect this usage case to audit, we need to get the username/pass back to the SEL.
            string username = GetCurrentUsername();
            Enforce(username, privilegeOptions, componentType, componentId);
        }

        /// <summary>
        /// Enforces a defined security policy for the supplied username.
        /// </summary>
        /// <param name="username">System identifier of the user to check against (must be a valid user property).</param>
        /// <param name="privilegeOptions">The privilege option (i.e. RWED) being checked.</param>
        /// <param name="componentType">The type of privilege being checked for (i.e. Service or Module).</param>
        /// <param name="componentId">The Id of the even for which the privilege applies (i.e. 1 or App level privilege).</param>
        /// <exception cref="UnauthorizedAccessException">Thrown when the supplied user object does not match the requirements of the supplied parameters.</exception>
        public void Enforce(string username, PrivilegeOptions privilegeOptions, SecurableComponentType componentType, int componentId)
        {
            if (String.IsNullOrEmpty(username))
            {
                throw new UnauthorizedAccessException(SecurityMessages.SecurityUnauthorizedMessage);
            }

            //Get the user account and establish appropriate login, role, and privilege state.
            User user = new User();
            user.LoadByUsername(username);

            //Assume failure first
            bool privilegeAccess = false;
            if (user != null && user.Id > 0 && user.IsActive)
            {
                //1.  User privilege check component/service level
                IEnumerable<UserComponentRole> ucr = user.GetComponentRoles().Where(u => u.ComponentType == componentType);
                foreach (UserComponentRole item in ucr)
                {
                    // Same check as the code overload, but it matches the numeric ComponentId.
                    if (item.ComponentId == componentId)
                    {
                        foreach (Permission permission in item.GetRole().GetPermissions())
                        {
                            // Any overlap between the asked and the granted flags grants access.
                            if ((permission.Privileges & privilegeOptions) != 0)
                            {
                                privilegeAccess = true;
                                break;
                            }

                        }
                    }
                }

            }

            //If we came up false on the check above, notify the UI and throw an UnauthorizedAccessException
            if (!privilegeAccess)
            {
                // Handlers are notified and then the refusal is thrown.
                NotifyUnauthorized();
                throw new UnauthorizedAccessException(SecurityMessages.SecurityUnauthorizedMessage);
            }
        }

        /// <summary>
        /// Enforces a defined security policy for the currently authenticated user.
        /// </summary>
        /// <param name="privilegeOptions">The privilege option (i.e. RWED) being checked.</param>
        /// <param name="componentType">The type of privilege being checked for (i.e. Service or App).</param>
        /// <exception cref="UnauthorizedAccessException">Thrown when the supplied user object does not match the requirements of the supplied parameters.</exception>
        public void Enforce(PrivilegeOptions privilegeOptions, SecurableComponentType componentType)
        {
            //Since it's important that we accurately reflect this usage case to audit, we need to get the username/pass back to the SEL.
            string username = GetCurrentUsername();
            Enforce(username, privilegeOptions, componentType);
        }

        /// <summary>
        /// Enforces a defined security policy for the supplied username.
        /// </summary>
        /// <param name="username">System identifier of the user to check against (must be a valid user property).</param>
        /// <param name="privilegeOptions">The privilege option (i.e. RWED) being checked.</param>
        /// <param name="componentType">The type of privilege being checked for (i.e. Service or Module).</param>
        /// <exception cref="UnauthorizedAccessException">Thrown when the supplied user object does not match the requirements of the supplied parameters.</exception>
        public void Enforce(string username, PrivilegeOptions privilegeOptions, SecurableComponentType componentType)
        {
            if (String.IsNullOrEmpty(username))
            {
                throw new UnauthorizedAccessException(SecurityMessages.SecurityUnauthorizedMessage);
            }

            //Get the user account and establish appropriate login, role, and privilege state.
            User user = new User();
            user.LoadByUsername(username);

            //Assume failure first
            bool privilegeAccess = false;
            if (user != null && user.Id > 0 && user.IsActive)
            {
                //1.  User privilege check component/service level
                IEnumerable<UserComponentRole> ucr = user.GetComponentRoles().Where(u => u.ComponentType == componentType);
                // No code or id filter applies here, so any component role of the given type can
                // grant access.
                foreach (UserComponentRole item in ucr)
                {
                    foreach (Permission permission in item.GetRole().GetPermissions())
                    {
                        // Any one matching flag on any permission of those roles is enough.
                        if ((permission.Privileges & privilegeOptions) != 0)
                        {
                            privilegeAccess = true;
                            break;
                        }

                    }
                }

            }

            //If we came up false on the check above, notify the UI and throw an UnauthorizedAccessException
            if (!privilegeAccess)
            {
                NotifyUnauthorized();
                throw new UnauthorizedAccessException(SecurityMessages.SecurityUnauthorizedMessage);
            }
        }

        /// <summary>
        /// Enforces a defined security policy for the currently authenticated user.
        /// </summary>
        /// <param name="privilegeOptions">The privilege option (i.e. RWED) being checked.</param>
        public void Enforce(PrivilegeOptions privilegeOptions)
        {
            //Since it's important that we accurately reflect this usage case to audit, we need to get the username/pass back to the SEL.
            string username = GetCurrentUsername();
            Enforce(username, privilegeOptions);
        }

        /// <summary>
        /// Enforces a defined security policy for the supplied username.
        /// </summary>
        /// <param name="username">System identifier of the user to check against (must be a valid user property).</param>
        /// <param name="privilegeOptions">The privilege option (i.e. RWED) being checked.</param>
        /// <exception cref="UnauthorizedAccessException">Thrown when the supplied user object does not match the requirements of the supplied parameters.</exception>
        public void Enforce(string username, PrivilegeOptions privilegeOptions)
        {
            if (String.IsNullOrEmpty(username))
            {
                throw new UnauthorizedAccessException(SecurityMessages.SecurityUnauthorizedMessage);
            }

            //Get the user account and establish appropriate login, role, and privilege state.
            User user = new User();
            user.LoadByUsername(username);

            //Assume failure first
            bool privilegeAccess = false;
            // This system-wide check uses GetRoles, not the component roles, so component-only
            // roles do not count here.
            if (user != null && user.Id > 0 && user.IsActive)
            {
                //Iterate through all roles
                foreach (Role role in user.GetRoles())
                {
                    //Iterate through all role permissions
                    foreach (Permission permission in role.GetPermissions())
                    {
                        // Any overlap grants access. With privilegeOptions of zero no permission
                        // can ever match, so the call always refuses.
                        if ((permission.Privileges & privilegeOptions) != 0)
                        {
                            privilegeAccess = true;
                            break;
                        }
                    }
                }

            }

            //If we came up false on the check above, notify the UI and throw an UnauthorizedAccessException
            if (!privilegeAccess)
            {
                NotifyUnauthorized();
                throw new UnauthorizedAccessException(SecurityMessages.SecurityUnauthorizedMessage);
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Helper method for raising the OnUnauthorized event on the instance.
        /// </summary>
        protected void NotifyUnauthorized()
        {
            // The delegate is copied to a local first, so an unsubscribe on another thread between
            // the null check and the call cannot leave a null delegate to invoke.
            EventHandler handler = OnUnauthorized;
            if (handler != null)
            {
                // Handlers receive null EventArgs, not EventArgs.Empty.
                handler(this, null);
            }
        }

        /// <summary>
        /// Helper method for retrieving the username for the current Windows service process
        /// identity as reported by the OS.
        /// </summary>
        /// <returns>Windows username for the current Windows service process.</returns>
        private string GetCurrentUsername()
        {
            ActiveDirectoryAuthenticationHelper helper = new ActiveDirectoryAuthenticationHelper();
            // The name comes from the process identity, not from a caller-supplied value.
            string username = helper.GetIdentityAccountName(helper.GetCurrentUserIdentity());

            if (String.IsNullOrEmpty(username))
            {
                // A missing name fails as an InvalidOperationException, separate from the
                // UnauthorizedAccessException used for refused access.
                throw new InvalidOperationException(SecurityMessages.SecurityUsernameError);
            }

            return username;
        }

        #endregion

        #endregion
    }
}
