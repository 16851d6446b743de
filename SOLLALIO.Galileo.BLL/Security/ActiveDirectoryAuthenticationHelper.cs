/*
 * Resolves Active Directory containers, identities and principals, and checks whether a user
 * belongs to a group. Domain names become "DC=" container strings through GetProperContainer,
 * which appends the configured default domain container. Those strings root the PrincipalContext
 * lookups for users and groups. Group membership is tested in one of two ways: through the
 * AccountManagement principals, falling back from recursive to direct groups, or through raw LDAP
 * searches that take a same-container or cross-container path chosen from the user's distinguished
 * name. The only instance state is the SecurityConfiguration that supplies the default domain and
 * container.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Web;
using NLog;
using SOLLALIO.Galileo.Config;

namespace SOLLALIO.Galileo.BLL.Security
{
    /// <summary>
    /// This helper class is used to authenticate against Active Directory
    /// </summary>
    public class ActiveDirectoryAuthenticationHelper
    {
        /// <summary>
        /// Supplies DefaultDomain for every PrincipalContext, and DefaultDomainContainer as the
        /// suffix that GetProperContainer appends.
        /// </summary>
        private SecurityConfiguration _configuration;

        public ActiveDirectoryAuthenticationHelper() : this(new SecurityConfiguration()) {}

        public ActiveDirectoryAuthenticationHelper(SecurityConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// gets the container for the specified domain name
        /// </summary>
        public string GetContainerForDomain(string domain)
        {
            var containerDomain = domain;
            if (containerDomain.Contains(@"\"))
            {
                containerDomain = domain.Split('\\')[0];
            }

            return GetProperContainer(containerDomain);
        }

        public string GetContainerFromDistinguishedName(string distinguishedName)
        {
            // The check is case-sensitive, and everything from the first "DC=" onward is returned,
            // so "CN=User1,OU=Staff,DC=sales,DC=local" yields "DC=sales,DC=local"; a name with no
            // "DC=" component throws.
            if (!distinguishedName.Contains("DC="))
            {
                throw new ArgumentException("Distinguished Name not valid or cannot be used to identify a container.");
            }
            return distinguishedName.Substring(distinguishedName.IndexOf("DC="));
        }

        /// <summary>
        /// Tries three sources in order and returns the first hit: the current HTTP request's user
        /// (whether or not it is authenticated), then the thread principal but only if
        /// authenticated, then the Windows account the code runs as.
        /// </summary>
        public IIdentity GetCurrentUserIdentity()
        {
            // try to find the identity of the requesting user
            if (HttpContext.Current != null && HttpContext.Current.User != null)
            {
                return HttpContext.Current.User.Identity;
            }

            // Off the request's thread (the ...Async actions run on Task.Run) the request's
            // principal still flows with the execution context.
            if (System.Threading.Thread.CurrentPrincipal != null && System.Threading.Thread.CurrentPrincipal.Identity.IsAuthenticated)
            {
                return System.Threading.Thread.CurrentPrincipal.Identity;
            }

            var identity = WindowsIdentity.GetCurrent();
            if (identity != null)
            {
                return identity;
            }

            return null;
        }

        public GroupPrincipal GetGroupPrincipal(string samAccountName)
        {
            // "NA" is a literal container, which GetProperContainer turns into "DC=NA," plus the
            // default domain container.
            return GetGroupPrincipal(IdentityType.SamAccountName, samAccountName, "NA");
        }

        public GroupPrincipal GetGroupPrincipal(string samAccountName, string container)
        {
            return GetGroupPrincipal(IdentityType.SamAccountName, samAccountName, container);
        }

        public GroupPrincipal GetGroupPrincipal(IdentityType identityType, string value, string container)
        {
            // A null or empty value throws ArgumentNullException, whereas a null or blank
            // container passes through GetProperContainer unchanged into the PrincipalContext.
            if (String.IsNullOrEmpty(value))
                throw new ArgumentNullException(nameof(value));

            container = GetProperContainer(container);

            var principalContext = new PrincipalContext(ContextType.Domain, _configuration.DefaultDomain, container);
            // FindByIdentity returns null when no group matches in DefaultDomain under the
            // normalised container.
            return GroupPrincipal.FindByIdentity(principalContext, identityType, value);
        }

        public string GetIdentityAccountName(IIdentity identity)
        {
            var identityFullName = identity.Name;
            var identityName = identityFullName;

            logger.Debug("Identity name: {0}", identityName);

            if (identityFullName.Contains(@"\"))
            {
                var nameTokens = identityFullName.Split('\\');
                identityName = nameTokens[nameTokens.Length - 1];
                logger.Debug("Identity name with domain: {0}", identityName);
            }
            return identityName;
        }

        public string GetIdentityDomain(IIdentity identity)
        {
            var identityFullName = identity.Name;
            var identityDomain = string.Empty;

            logger.Debug("Identity domain: {0}", identityDomain);

            if (identityFullName.Contains(@"\"))
            {
                identityDomain = identityFullName.Split('\\')[0];
                logger.Debug("Identity domain with name: {0}", identityDomain);
            }
            return identityDomain;
        }

        public string GetIdentityDomainAndUsername(IIdentity identity)
        {
            // Returns Name unchanged, with any domain prefix still attached.
            return identity.Name;
        }

        public UserPrincipal GetUserPrincipal(string samAccountName)
        {
            // Same literal "NA" container rule as the single-argument GetGroupPrincipal.
            return GetUserPrincipal(IdentityType.SamAccountName, samAccountName, "NA");
        }

        public UserPrincipal GetUserPrincipal(string samAccountName, string container)
        {
            return GetUserPrincipal(IdentityType.SamAccountName, samAccountName, container);
        }

        public UserPrincipal GetUserPrincipal(IdentityType identityType, string value, string container)
        {
            if (String.IsNullOrEmpty(value))
                throw new ArgumentNullException(nameof(value));

            container = GetProperContainer(container);

            var principalContext = new PrincipalContext(ContextType.Domain, _configuration.DefaultDomain, container);
            // Like the group lookup, a null or empty value throws, and no match returns null.
            return UserPrincipal.FindByIdentity(principalContext, identityType, value);
        }

        /// <summary>
        /// Membership counts when the group itself, or any of its direct members, appears among the
        /// user's groups. GetAuthorizationGroups yields nested security groups. If anything on that
        /// path throws, the exception is swallowed and the same test runs against GetGroups, the
        /// user's direct groups only, where exceptions propagate.
        /// </summary>
        public bool IsGroupMember(UserPrincipal user, GroupPrincipal group)
        {
            try
            {
                // The Select is deferred, so the directory query actually runs inside the try when
                // Contains enumerates it, and runs again for Intersect.
                var authRecursiveGroupSidList = user.GetAuthorizationGroups().Select(g => g.Sid);
                return authRecursiveGroupSidList.Contains(group.Sid) ||
                       authRecursiveGroupSidList.Intersect(group.GetMembers().Select(g => g.Sid)).Any();
            }
            catch { }

            var groupSidList = user.GetGroups().Select(g => g.Sid);
            if (!groupSidList.Contains(group.Sid))
            {
                return groupSidList.Intersect(group.GetMembers().Select(g => g.Sid)).Any();
            }
            return true;
        }

        public bool IsGroupMember(string userDn, string groupName, string groupContainer)
        {
            var userContainer = GetContainerFromDistinguishedName(userDn);
            // The containers are compared ignoring case, so "DC=Sales,DC=Local" and
            // "DC=SALES,DC=LOCAL" take the same-container path.
            if (userContainer.ToUpper() == groupContainer.ToUpper())
            {
                return UserIsGroupMember(userDn, groupName, userContainer);
            }

            return UserIsGroupMemberDifferentDomain(userDn, userContainer, groupName, groupContainer);
        }

        /// <summary>
        /// Prefixes "DC=" and appends the default container only when the input does not already
        /// start with "DC="; null or whitespace comes back unchanged. Example with a default of
        /// "DC=local": "sales" becomes "DC=sales,DC=local", "sales," gets no extra comma, and
        /// "DC=sales" is returned untouched.
        /// </summary>
        private string GetProperContainer(string container)
        {
            var properContainer = container;

            if (!string.IsNullOrWhiteSpace(properContainer))
            {
                if (!properContainer.StartsWith("DC="))
                {
                    properContainer = "DC=" + properContainer;
                    // Input that already ends in the default container gets nothing appended; for
                    // example, "local" with a default of "DC=local" stays "DC=local".
                    if (!properContainer.EndsWith(_configuration.DefaultDomainContainer))
                    {
                        if (!properContainer.EndsWith(","))
                        {
                            properContainer += ",";
                        }
                        properContainer += _configuration.DefaultDomainContainer;
                    }
                }
            }
            return properContainer;
        }

        /// <summary>
        /// Escapes the filter-value characters named in RFC 4515 as a backslash plus two hex
        /// digits, so "a*(b)" becomes "a\2a\28b\29" and matches literally instead of acting as
        /// filter syntax; all other characters pass through.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (value == null)
            {
                return null;
            }

            var builder = new StringBuilder();
            foreach (var character in value)
            {
                switch (character)
                {
                    case '\\':
                        builder.Append(@"\5c");
                        break;
                    case '*':
                        builder.Append(@"\2a");
                        break;
                    case '(':
                        builder.Append(@"\28");
                        break;
                    case ')':
                        builder.Append(@"\29");
                        break;
                    case '\0':
                        builder.Append(@"\00");
                        break;
                    default:
                        builder.Append(character);
                        break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Runs two searches under one container. The first finds the group entry by
        /// sAMAccountName. The second finds the user by distinguished name with the memberOf
        /// in-chain matching rule, which also matches membership through nested groups. A missing
        /// group or a missing user yields false.
        /// </summary>
        private bool UserIsGroupMember(string userDn, string groupSam, string container)
        {
            using (var entry = new DirectoryEntry(string.Format("LDAP://{0}", container)))
            using (var ds = new DirectorySearcher(entry))
            {
                ds.PropertiesToLoad.Add("");

                ds.Filter = string.Format("(&(objectCategory=group)(sAMAccountName={0}))", EscapeLdapFilterValue(groupSam));
                var groupSearch = ds.FindOne();
                if (groupSearch == null || string.IsNullOrEmpty(groupSearch.Path))
                {
                    return false;
                }

                var groupDn = groupSearch.Path.Replace("LDAP://", "");
                ds.Filter = string.Format("(&(objectCategory=person)(distinguishedName={0})(memberOf:1.2.840.113556.1.4.1941:={1}))", EscapeLdapFilterValue(userDn), EscapeLdapFilterValue(groupDn));

                // Because the same searcher is reused, the user is found only if their entry lies
                // under that same container.
                var result = ds.FindOne();
                return result != null;
            }
        }

        /// <summary>
        /// Reads the group's member attribute from the group's container, then asks the user's
        /// container, one member at a time, whether the user belongs in-chain to that member entry.
        /// The first hit returns true; a missing group or one with no members returns false.
        /// </summary>
        private bool UserIsGroupMemberDifferentDomain(string userDn, string userContainer, string groupSam, string groupContainer)
        {
            using (var entry = new DirectoryEntry(string.Format("LDAP://{0}", groupContainer)))
            using (var ds = new DirectorySearcher(entry)
            {
                PropertiesToLoad = { "member" },
                Filter = string.Format("(&(objectCategory=group)(sAMAccountName={0}))", EscapeLdapFilterValue(groupSam))
            })
            {
                var groupSearch = ds.FindOne();
                if (groupSearch != null && groupSearch.Properties["member"]?.Count > 0)
                {
                    var groupMembers = groupSearch.Properties["member"];
                    using (var userEntry = new DirectoryEntry(string.Format("LDAP://{0}", userContainer)))
                    using (var uds = new DirectorySearcher(userEntry))
                    {
                        uds.PropertiesToLoad.Add("");

                        foreach (var groupUser in groupMembers)
                        {
                            // Only members whose DN contains the user's container, or whose DN
                            // does not end in ".GG" (ignoring case), are queried; all others are
                            // skipped.
                            if (((string)groupUser).Contains(userContainer) || !((string)groupUser).ToUpper().EndsWith(".GG"))
                            {
                                uds.Filter = string.Format("(&(objectCategory=person)(distinguishedName={0})(memberOf:1.2.840.113556.1.4.1941:={1}))",
                                    EscapeLdapFilterValue(userDn), EscapeLdapFilterValue((string)groupUser));
                                var result = uds.FindOne();
                                if (result != null)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Shared NLog logger for the class, used for the identity-name debug messages.
        /// </summary>
        protected static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
