using System;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using SOLLALIO.Galileo.Config;

namespace SOLLALIO.Galileo.BLL.Security
{
    /// <summary>
    /// Helper object that aids in associting users to roles, loading and storing data for security management.
    /// </summary>
    public class UserSecurityHelper
    {
        /// <summary>
        /// Reference to the base <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.
        /// </summary>
        private readonly User _user;

        /// <summary>
        /// Helper reference for authentication scenarios.
        /// </summary>
        private ActiveDirectoryAuthenticationHelper AdAuthHelper;

        /// <summary>
        /// Reference to the security configuration.
        /// </summary>
        private SecurityConfiguration SecurityConfig;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserSecurityHelper"/> class.
        /// </summary>
        /// <param name="user"><see cref="SOLLALIO.Galileo.BLL.Security.User"/> object for the detail to be associated with.</param>
        public UserSecurityHelper(User user)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            _user = user;
            // Configuration and the directory helper are created per instance.
            SecurityConfig = new SecurityConfiguration();
            AdAuthHelper = new ActiveDirectoryAuthenticationHelper(SecurityConfig);
        }

        /// <summary>
        /// Attempts to apply the default role membership for the user.  This should only be called once during the account creation process.
        /// </summary>
        public void ApplyDefaultRolePermissions()
        {
            var roles = new RoleCollection();
            roles.Load();
            // Every role is checked, but only directory-backed roles with a non-blank identifier
            // are changed.
            foreach (Role role in roles)
            {
                var isRoleMember = _user.IsRoleMember(role);

                // Assign the user to the role if they are applicable.
                if (role.AuthenticationProviderType == AuthenticationProviderType.ActiveDirectory && !string.IsNullOrWhiteSpace(role.AuthenticationProviderIdentifier))
                {
                    var groups = ParseProviderGroups(role.AuthenticationProviderIdentifier);
                    // Stays false if every entry is blank, which makes the block below remove an
                    // existing membership.
                    var isGroupMember = false;
                    // Perform automatic authentication provider mapping for the user.
                    // Format of identifier string: DOMAIN\ADGROUPNAME,USERNAME;

                    if (groups != null && groups.Length > 0)
                    {
                        for (var i = 0; i < groups.Length; i++)
                        {
                            var adGroupName = groups[i];
                            // Entries without a domain prefix are searched in the configured
                            // default container.
                            var container = SecurityConfig.DefaultDomainContainer;

                            // Check if a domain has been prepended to the group name.
                            if (adGroupName.Contains(@"\"))
                            {
                                // For "DOMAIN\GROUP" the first part picks the container and the
                                // last part is the group name.
                                var separatedGroup = adGroupName.Split(new char[] { '\\' });
                                container = AdAuthHelper.GetContainerForDomain(separatedGroup[0]);
                                adGroupName = separatedGroup[separatedGroup.Length - 1];
                            }

                            if (!string.IsNullOrWhiteSpace(adGroupName))
                            {
                                isGroupMember = AdAuthHelper.IsGroupMember(_user.AuthenticationProviderIdentifier, adGroupName, container);
                                // Membership in any one listed group is enough, so the remaining
                                // lookups are skipped.
                                if (isGroupMember)
                                    break;
                            }
                        }
                    }

                    // Membership is brought in line with the directory: added when found, removed
                    // when not, left alone when both agree.
                    if (isGroupMember && !isRoleMember)
                        role.AddUser(_user);
                    else if (!isGroupMember && isRoleMember)
                        role.RemoveUser(_user);
                }
            }
        }

        /// <summary>
        /// Copies the LDAP properties of a given <see cref="UserPrincipal"/> OBJECT to the object.
        /// </summary>
        /// <param name="principal">The <see cref="UserPrincipal"/> to copy properties from.</param>
        public void ApplyUserPrincipal(UserPrincipal principal)
        {
            if (principal == null)
                throw new ArgumentNullException("principal");

            // Get the user domain from the DN.
            var container = principal.DistinguishedName;

            // This assumes the distinguished name ends in the domain suffix searched for here; if
            // it is absent, IndexOf returns -1 and Substring throws.
            container = container.Substring(0, container.ToUpper().IndexOf(",DC=SOLLALIO,DC=COM"));
            // Example: "CN=Jo,OU=X,DC=EU" becomes "EU"; with several DC parts left, the "DC=" text
            // is stripped but the commas remain.
            container = container.Substring(Math.Max(0, container.IndexOf("DC="))).Replace("DC=", "");

            // Username is built as "domain\account", the same form the group entries use.
            _user.Username = container + @"\" + principal.SamAccountName;
            _user.FriendlyName = principal.GivenName;
            _user.FullName = principal.Name;
            _user.EmailAddress = principal.EmailAddress;
            // Applying a directory principal always marks the user active.
            _user.IsActive = true;

            _user.AuthenticationProviderType = AuthenticationProviderType.ActiveDirectory;
            // The full distinguished name is kept as the identifier later passed to IsGroupMember.
            _user.AuthenticationProviderIdentifier = principal.DistinguishedName;
        }

        /// <summary>
        /// Separates out the groups from the provider identifier string.
        /// </summary>
        /// <param name="providerIdentifier">The provider identifier.</param>
        /// <returns>A list of group names (as they appear in AD)</returns>
        private string[] ParseProviderGroups(string providerIdentifier)
        {
            if (providerIdentifier.EndsWith(";"))
            {
                providerIdentifier = providerIdentifier.Substring(0, providerIdentifier.Length - 1);
            }

            return providerIdentifier.Split(new char[] { ';' });
        }
    }
}
