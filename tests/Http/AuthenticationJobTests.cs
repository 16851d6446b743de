/*
 * HTTP tests of the auth endpoints: registering directory accounts as users, applying default
 * security, refreshing a user from the directory, the ADMIN role given through a directory group,
 * and who may reset security. Each plain route is exercised beside its Async twin and is expected
 * to answer the same way.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace SOLLALIO.Galileo.Tests.Http
{
    public class AuthenticationJobTests
    {
        [Fact]
        public void Directory_accounts_are_registered_once()
        {
            var john = Api.JohnDoe();

            // Registering by the bare account name yields the NA-qualified username and the
            // directory's mail address; a second registration of the same account is refused.
            var rita = john.Send(HttpMethod.Post, "api/auth/Register/rjones").Expect(HttpStatusCode.OK).Json();
            Assert.Equal(@"NA\rjones", (string)rita["Username"]);
            Assert.Equal("rita.jones@sollalio.com", (string)rita["EmailAddress"]);
            Assert.True((int)rita["Id"] > 0);
            john.Send(HttpMethod.Post, "api/auth/Register/rjones").Expect(HttpStatusCode.BadRequest);

            // mlee is registered through the Async route, then refused under the qualified name,
            // so both forms name one account.
            var min = john.Send(HttpMethod.Post, "api/auth/RegisterAsync", new { Username = "mlee" }).Expect(HttpStatusCode.OK).Json();
            Assert.True((int)min["Id"] > 0);
            john.Send(HttpMethod.Post, "api/auth/Register", new { Username = @"NA\mlee" }).Expect(HttpStatusCode.BadRequest);
            // An account the directory does not know is refused on both routes.
            john.Send(HttpMethod.Post, "api/auth/Register", new { Username = "nobody", Id = 5 }).Expect(HttpStatusCode.BadRequest);
            john.Send(HttpMethod.Post, "api/auth/RegisterAsync/nobody").Expect(HttpStatusCode.BadRequest);
        }

        [Fact]
        public void Default_security_is_applied_and_users_refreshed_from_the_directory()
        {
            var alice = Api.AliceSmith();
            var id = (int)alice.Send(HttpMethod.Get, "api/auth/users/me").Json()["Id"];

            alice.Send(HttpMethod.Get, "api/auth/ApplyDefaultSecurity").Expect(HttpStatusCode.OK);
            alice.Send(HttpMethod.Get, "api/auth/ApplyDefaultSecurityAsync").Expect(HttpStatusCode.OK);
            alice.Send(HttpMethod.Get, "api/auth/ApplyDefaultSecurity/NA/jdoe").Expect(HttpStatusCode.OK);
            alice.Send(HttpMethod.Get, "api/auth/ApplyDefaultSecurityAsync/NA/asmith").Expect(HttpStatusCode.OK);
            alice.Send(HttpMethod.Get, "api/auth/ApplyDefaultSecurity/nobody").Expect(HttpStatusCode.BadRequest);

            // The route id and the body's Id must agree; a mismatch is BadRequest.
            var refreshed = alice.Send(HttpMethod.Put, $"api/auth/Refresh/{id}", new { Id = id }).Expect(HttpStatusCode.OK).Json();
            Assert.Equal("Alice Smith", (string)refreshed["FullName"]);
            alice.Send(HttpMethod.Put, $"api/auth/RefreshAsync/{id}", new { Id = id }).Expect(HttpStatusCode.OK);
            alice.Send(HttpMethod.Put, $"api/auth/Refresh/{id}", new { Id = id + 1 }).Expect(HttpStatusCode.BadRequest);
        }

        [Fact]
        public void Directory_groups_give_roles_and_detail_groups_show_the_mapping()
        {
            var admin = Api.Administrator();
            var john = Api.JohnDoe();

            // IsAppAdmin is true because Api.Administrator mapped ADMIN to NA\GalileoAdmins; John,
            // without that role, may still read it.
            Assert.True((bool)john.Send(HttpMethod.Get, "api/auth/users/NA/admin").Expect(HttpStatusCode.OK).Json()["IsAppAdmin"]);
            foreach (var (client, member) in new[] { (admin, true), (john, false) })
            {
                var id = (int)client.Send(HttpMethod.Get, "api/auth/users/me").Json()["Id"];
                // Both users' detail groups are read as John, so reading them needs no admin role.
                var adminRole = john.Send(HttpMethod.Get, $"api/auth/users/UserDetailGroups/{id}").Expect(HttpStatusCode.OK).Json()
                                    .Single(r => (string)r["Rolename"] == "ADMIN");
                Assert.Equal(member, (bool)adminRole["MappedGroupMembership"][@"NA\GalileoAdmins"]);
                Assert.Equal(member, (bool)adminRole["IsRoleMember"]);
            }
        }

        [Fact]
        public void Resetting_security_needs_a_role_granting_write_control()
        {
            // The administrator holds ADMIN after Api.Administrator; the answer is a timing
            // string.
            var timing = Api.Administrator().Send(HttpMethod.Get, "api/auth/ResetUserSecurity").Expect(HttpStatusCode.OK).Json();

            Assert.StartsWith("ResetUserSecurity Runtime", (string)timing);
            Api.JohnDoe().Send(HttpMethod.Get, "api/auth/ResetUserSecurity").Expect(HttpStatusCode.Unauthorized);
            Api.Anonymous().Send(HttpMethod.Get, "api/auth/ResetUserSecurity").Expect(HttpStatusCode.Unauthorized);
        }
    }
}
