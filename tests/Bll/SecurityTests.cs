using System;
using System.Linq;
using SOLLALIO.Galileo.BLL.Security;
using SOLLALIO.Galileo.Data;
using SOLLALIO.Galileo.Data.Security;
using SOLLALIO.Galileo.Tests.Data;
using Xunit;

namespace SOLLALIO.Galileo.Tests.Bll
{
    [Collection(SeededDatabase.Collection)]
    public class SecurityTests
    {
        static User SavedUser(string username, bool active)
        {
            var user = new User
            {
                Username = username, FriendlyName = username, FullName = username, IsActive = active,
                EmailAddress = username.Replace("\\", ".") + "@example.com", AuthenticationProviderIdentifier = username
            };
            user.Save();
            return user;
        }

        [Fact]
        public void Enforcer_grants_a_privilege_only_through_an_active_users_roles()
        {
            var roles = new RoleDataRepository(new ApplicationDataContextFactory());
            var reviewer = SavedUser(@"TEST\reviewer", true);
            var inactive = SavedUser(@"TEST\inactive", false);
            SavedUser(@"TEST\norole", true);
            // The reviewer and the inactive user both get REVIEWER; norole gets no role.
            roles.AddUser(roles.GetByName("REVIEWER").Id, reviewer.Id);
            roles.AddUser(roles.GetByName("REVIEWER").Id, inactive.Id);
            var enforcer = new SecurityPolicyEnforcer();

            // REVIEWER grants Global_WriteAllControl and Read but not Submit. The same role gives
            // the inactive user nothing, and a user without roles gets nothing either.
            enforcer.Enforce(@"TEST\reviewer", PrivilegeOptions.Global_WriteAllControl);
            enforcer.Enforce(@"TEST\reviewer", PrivilegeOptions.Read);
            Assert.Throws<UnauthorizedAccessException>(() => enforcer.Enforce(@"TEST\reviewer", PrivilegeOptions.Submit));
            Assert.Throws<UnauthorizedAccessException>(() => enforcer.Enforce(@"TEST\norole", PrivilegeOptions.Global_WriteAllControl));
            Assert.Throws<UnauthorizedAccessException>(() => enforcer.Enforce(@"TEST\inactive", PrivilegeOptions.Global_WriteAllControl));
        }

        [Fact]
        public void Default_permissions_drop_a_directory_mapped_role_whose_groups_lack_the_user_and_keep_plain_roles()
        {
            var roles = new RoleDataRepository(new ApplicationDataContextFactory());
            // A role mapped to Active Directory groups, none of which hold this user. It is linked
            // alongside the plain REVIEWER role.
            var mapped = roles.Create(new Entity.Security.Role
            {
                Name = "MAPPED", AuthenticationProviderType = (int)AuthenticationProviderType.ActiveDirectory,
                AuthenticationProviderIdentifier = @"NA\;"
            });
            var user = SavedUser(@"TEST\mapped", true);
            roles.AddUser(mapped.Id, user.Id);
            roles.AddUser(roles.GetByName("REVIEWER").Id, user.Id);
            // Reloaded so that the role links made through the repository show on the user.
            user.LoadById(user.Id);

            new UserSecurityHelper(user).ApplyDefaultRolePermissions();

            user.LoadById(user.Id);
            // After the defaults are applied and the user is reloaded, only the plain role is
            // left.
            Assert.Equal(new[] { "REVIEWER" }, user.GetRoles().Select(r => r.Name));
        }

        [Fact]
        public void Detail_groups_find_a_directory_membership_through_a_nested_group()
        {
            var user = new User();
            // The principal is disposed once its details are copied into the user.
            using (var principal = new ActiveDirectoryAuthenticationHelper().GetUserPrincipal("admin"))
            {
                new UserSecurityHelper(user).ApplyUserPrincipal(principal);
            }
            // The identifier lists the mapped groups in DOMAIN\name form, separated by semicolons.
            // MappedGroupMembership is keyed by each of them as written.
            var role = new Role { AuthenticationProviderType = AuthenticationProviderType.ActiveDirectory, AuthenticationProviderIdentifier = @"NA\GalileoReporting;NA\Galileo" };

            // NA\admin is in GalileoReporting only through GalileoAdmins; no group is named
            // Galileo, though GalileoUsers, which holds NA\admin, begins with it.
            var detail = new UserRoleDetail(user, role, false);

            Assert.True(detail.MappedGroupMembership[@"NA\GalileoReporting"]);
            Assert.False(detail.MappedGroupMembership[@"NA\Galileo"]);
        }

        [Fact]
        public void A_directory_account_gives_the_user_its_domain_name_and_details()
        {
            var directory = new ActiveDirectoryAuthenticationHelper();
            var user = new User();

            using (var principal = directory.GetUserPrincipal("jdoe"))
            {
                new UserSecurityHelper(user).ApplyUserPrincipal(principal);
            }

            // The username takes the NetBIOS domain before the samAccountName. The provider
            // identifier is the account's distinguished name.
            Assert.Equal(@"NA\jdoe", user.Username);
            Assert.Equal("John", user.FriendlyName);
            Assert.Equal("John Doe", user.FullName);
            Assert.Equal("john.doe@sollalio.com", user.EmailAddress);
            Assert.True(user.IsActive);
            Assert.Equal(AuthenticationProviderType.ActiveDirectory, user.AuthenticationProviderType);
            Assert.Equal("CN=John Doe,OU=Users,DC=NA,DC=SOLLALIO,DC=COM", user.AuthenticationProviderIdentifier);
            // An account missing from the directory gives null rather than an exception.
            Assert.Null(directory.GetUserPrincipal("nobody"));
        }
    }
}
