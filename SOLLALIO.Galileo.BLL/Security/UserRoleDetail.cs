using System;
using System.Collections.Generic;
using System.Linq;
using SOLLALIO.Galileo.Config;

namespace SOLLALIO.Galileo.BLL.Security
{
    /// <summary>
    /// Custom class for providing a detail object for user role membership.
    /// </summary>
    public class UserRoleDetail
    {
        /// <summary>
        /// Reference to the base <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object.
        /// </summary>
        private readonly Role _role;

        /// <summary>
        /// Reference to the base <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.
        /// </summary>
        private readonly User _user;

        /// <summary>
        /// Flag indicating if the user (<see cref="SOLLALIO.Galileo.BLL.Security.User"/>) is a member of the role (<see cref="SOLLALIO.Galileo.BLL.Security.Role"/>).
        /// </summary>
        private bool _isRoleMember;

        /// <summary>
        /// Helper reference for authentication scenarios.
        /// </summary>
        private ActiveDirectoryAuthenticationHelper AdAuthHelper;

        /// <summary>
        /// Reference to the security configuration.
        /// </summary>
        private SecurityConfiguration SecurityConfig;

        /// <summary>
        /// Mapping of all mapped group names (AP group names, i.e. DOMAIN\DOMAIN_USERS) and their boolean value indicating if the <see cref="_user"/> is a member.
        /// </summary>
        private Dictionary<string, bool> _mappedGroupMembership = new Dictionary<string, bool>();

        /// <summary>
        /// Initializes a new instance of the <see cref="UserRoleDetail"/> class.
        /// </summary>
        /// <param name="user"><see cref="SOLLALIO.Galileo.BLL.Security.User"/> object to be mapped to the detail object.</param>
        /// <param name="role"><see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object to be mapped to the detail object.</param>
        public UserRoleDetail(User user, Role role)
            : this(user, role, true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserRoleDetail"/> class.
        /// </summary>
        /// <param name="user"><see cref="SOLLALIO.Galileo.BLL.Security.User"/> object to be mapped to the detail object.</param>
        /// <param name="role"><see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object to be mapped to the detail object.</param>
        /// <param name="deferredLoad">boolean if the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> should be loaded immediately.</param>
        public UserRoleDetail(User user, Role role, bool deferredLoad)
        {
            // Only the user is checked; a null role is allowed here but makes LoadUserDetail throw
            // when it reads the provider identifier.
            if (user == null)
                throw new ArgumentNullException("user");

            _user = user;
            _role = role;
            // Configuration and the directory helper are created per instance, so each detail
            // object reads settings on construction.
            SecurityConfig = new SecurityConfiguration();
            AdAuthHelper = new ActiveDirectoryAuthenticationHelper(SecurityConfig);
            // With deferredLoad true, which the two-argument constructor uses, no directory
            // lookups happen until LoadUserDetail is called.
            if (!deferredLoad)
                LoadUserDetail();
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is role member.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is role member; otherwise, <c>false</c>.
        /// </value>
        public bool IsRoleMember
        {
            // Set from the database by LoadUserDetail and writable by callers, so it may differ
            // from the directory membership held in MappedGroupMembership.
            get { return _isRoleMember; }
            set { _isRoleMember = value; }
        }

        /// <summary>
        /// Gets the mapped authentication group membership of the user.
        /// </summary>
        /// <value>
        /// The mapped authentication group membership.
        /// </value>
        public Dictionary<string, bool> MappedGroupMembership
        {
            get { return _mappedGroupMembership; }
        }

        /// <summary>
        /// Gets the role ID for the object.
        /// </summary>
        /// <value>
        /// The role ID of the <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object.
        /// </value>
        public int RoleId
        {
            get
            {
                // A missing role reads as id 0 so the detail can still be shown without a role.
                if (_role == null)
                    return 0;

                return _role.Id;
            }
        }

        /// <summary>
        /// Gets the name of the role associated with this object.
        /// </summary>
        /// <value>
        /// The rolename of the <see cref="SOLLALIO.Galileo.BLL.Security.Role"/> object.
        /// </value>
        public string Rolename
        {
            get
            {
                // A missing role reads as an empty name.
                if (_role == null)
                    return string.Empty;

                return _role.Name;
            }
        }

        /// <summary>
        /// Gets the user ID for the object.
        /// </summary>
        /// <value>
        /// The user ID of the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.
        /// </value>
        public int UserId
        {
            get
            {
                // _user is guaranteed non-null by the constructor, so this branch is only a
                // fallback.
                if (_user == null)
                    return 0;

                return _user.Id;
            }
        }

        /// <summary>
        /// Gets the username for the user associated with this object.
        /// </summary>
        /// <value>
        /// The username of the <see cref="SOLLALIO.Galileo.BLL.Security.User"/> object.
        /// </value>
        public string Username
        {
            get
            {
                if (_user == null)
                    return string.Empty;

                return _user.Username;
            }
        }

        /// <summary>
        /// Loads the user detail.
        /// </summary>
        public void LoadUserDetail()
        {
            // Load the DB membership to the object first.
            this._isRoleMember = _user.IsRoleMember(_role);

            // Perform automatic authentication provider mapping for the user.
            // Format of identifier string: DOMAIN\ADGROUPNAME,USERNAME;
            //
            _mappedGroupMembership.Clear();
            // A role without provider groups maps no directory groups.
            var groups = ParseProviderGroups(_role.AuthenticationProviderIdentifier ?? string.Empty);
            // Each entry is looked up separately; the map is keyed by the raw entry text, domain
            // prefix included.
            for (var i = 0; i < groups.Length; i++)
            {
                var adGroupName = groups[i];
                // Entries without a domain prefix are searched in the configured default
                // container.
                var container = SecurityConfig.DefaultDomainContainer;

                // Check if a domain has been prepended to the group name.
                if (adGroupName.Contains(@"\"))
                {
                    // For "DOMAIN\GROUP" the first part picks the container and the last part is
                    // the group name; with more than one backslash the middle parts are ignored.
                    var separatedGroup = adGroupName.Split(new char[] { '\\' });
                    container = AdAuthHelper.GetContainerForDomain(separatedGroup[0]);
                    adGroupName = separatedGroup[separatedGroup.Length - 1];
                }

                // Blank entries, for example from ";;" or a trailing "DOMAIN\", are skipped and
                // get no map entry.
                if (!string.IsNullOrWhiteSpace(adGroupName))
                {
                    bool isGroupMember = AdAuthHelper.IsGroupMember(_user.AuthenticationProviderIdentifier, adGroupName, container);

                    // A repeated entry keeps true if any of its lookups found membership.
                    if (_mappedGroupMembership.ContainsKey(groups[i]))
                    {
                        _mappedGroupMembership[groups[i]] = _mappedGroupMembership[groups[i]] || isGroupMember;
                    }
                    else
                    {
                        _mappedGroupMembership.Add(groups[i], isGroupMember);
                    }
                }
            }
        }

        /// <summary>
        /// Separates out the groups from the provider identifier string.
        /// </summary>
        /// <param name="providerIdentifier">The provider identifier.</param>
        /// <returns>A list of group names (as they appear in AD)</returns>
        private string[] ParseProviderGroups(string providerIdentifier)
        {
            // One trailing semicolon is dropped so "A;B;" yields two entries, not a third empty
            // one.
            if (providerIdentifier.EndsWith(";"))
            {
                providerIdentifier = providerIdentifier.Substring(0, providerIdentifier.Length - 1);
            }

            // Entries are not trimmed, so spaces around a semicolon stay part of the group name.
            return providerIdentifier.Split(new char[] { ';' });
        }
    }
}
