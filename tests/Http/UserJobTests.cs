/*
 * Exercises the user endpoints under api/auth/users and api/Users through a client signed in as
 * NA\jdoe. The first test covers lookups by id, by "me", and by account name with or without a
 * domain segment. It also checks the role listing and that the GetAsync routes give the same
 * answers as the plain ones. The second test reads directory accounts as users, then updates,
 * re-posts and deletes one of them.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace SOLLALIO.Galileo.Tests.Http
{
    public class UserJobTests
    {
        [Fact]
        public void Users_are_listed_read_and_found_with_or_without_their_domain()
        {
            var john = Api.JohnDoe();
            var me = john.Send(HttpMethod.Get, "api/auth/users/me").Expect(HttpStatusCode.OK).Json();
            var id = (int)me["Id"];

            // Usernames come back in DOMAIN\account form.
            Assert.Equal(@"NA\jdoe", (string)me["Username"]);
            Assert.Contains(john.Send(HttpMethod.Get, "api/auth/users").Expect(HttpStatusCode.OK).Json(), u => (int)u["Id"] == id);
            Assert.Equal("John Doe", (string)john.Send(HttpMethod.Get, $"api/auth/users/{id}").Expect(HttpStatusCode.OK).Json()["FullName"]);
            // Both id 0 and an unknown id answer 400 rather than 404.
            john.Send(HttpMethod.Get, "api/auth/users/0").Expect(HttpStatusCode.BadRequest);
            john.Send(HttpMethod.Get, "api/auth/users/999999").Expect(HttpStatusCode.BadRequest);
            // Domain and account given as two route segments resolve to the same user as "me".
            Assert.Equal(id, (int)john.Send(HttpMethod.Get, "api/auth/users/NA/jdoe").Expect(HttpStatusCode.OK).Json()["Id"]);
            john.Send(HttpMethod.Get, "api/auth/users/nobody").Expect(HttpStatusCode.BadRequest);
            john.Send(HttpMethod.Get, "api/auth/users/NA/nobody").Expect(HttpStatusCode.BadRequest);

            // Each entry names a role and whether the user holds it. Exactly ADMIN and REVIEWER
            // are listed, and John holds neither.
            var roles = john.Send(HttpMethod.Get, $"api/auth/users/UserDetailGroups/{id}").Expect(HttpStatusCode.OK).Json();
            Assert.Equal(new[] { "ADMIN", "REVIEWER" }, roles.Select(r => (string)r["Rolename"]).OrderBy(n => n));
            Assert.All(roles, r => Assert.False((bool)r["IsRoleMember"]));

            // The GetAsync list is compared only by count with the plain list.
            Assert.Equal(john.Send(HttpMethod.Get, "api/auth/users").Json().Count(),
                         john.Send(HttpMethod.Get, "api/auth/users/GetAsync").Expect(HttpStatusCode.OK).Json().Count());
            Assert.Equal(id, (int)john.Send(HttpMethod.Get, $"api/auth/users/GetAsync/{id}").Expect(HttpStatusCode.OK).Json()["Id"]);
            Assert.Equal(id, (int)john.Send(HttpMethod.Get, "api/auth/users/GetAsync/me").Expect(HttpStatusCode.OK).Json()["Id"]);
        }

        [Fact]
        public void A_directory_account_becomes_a_user_that_is_saved_and_deactivated()
        {
            var john = Api.JohnDoe();

            // Without its domain the name is looked up in NA, then SA.
            Assert.Equal(@"SA\cgarcia", (string)john.Send(HttpMethod.Get, "api/auth/users/cgarcia").Expect(HttpStatusCode.OK).Json()["Username"]);
            // This lookup yields a user with an Id that the later update and delete calls use.
            var paul = john.Send(HttpMethod.Get, "api/auth/users/NA/pwhite").Expect(HttpStatusCode.OK).Json();
            var id = (int)paul["Id"];
            Assert.Equal(@"NA\pwhite", (string)paul["Username"]);

            // The changed FriendlyName is sent back, yet both PUT routes answer with "Paul", so
            // the edit is not reflected in the result.
            paul["FriendlyName"] = "Pauly";
            Assert.Equal("Paul", (string)john.Send(HttpMethod.Put, $"api/Users/{id}", paul).Expect(HttpStatusCode.OK).Json()["FriendlyName"]);
            Assert.Equal("Paul", (string)john.Send(HttpMethod.Put, $"api/auth/users/PutAsync/{id}", paul).Expect(HttpStatusCode.OK).Json()["FriendlyName"]);
            // A route id that differs from the body's Id is refused.
            john.Send(HttpMethod.Put, $"api/Users/{id + 1}", paul).Expect(HttpStatusCode.BadRequest);
            // Posting the already existing user is refused on both POST routes.
            john.Send(HttpMethod.Post, "api/Users", paul).Expect(HttpStatusCode.BadRequest);
            john.Send(HttpMethod.Post, "api/auth/users/PostAsync", paul).Expect(HttpStatusCode.BadRequest);

            // Delete deactivates the user. It is still readable afterwards, with IsActive false.
            john.Send(HttpMethod.Delete, $"api/Users/{id}").Expect(HttpStatusCode.OK);
            Assert.False((bool)john.Send(HttpMethod.Get, $"api/auth/users/{id}").Json()["IsActive"]);
            // A second delete through the PutAsync route still answers 200, so deleting an
            // inactive user is accepted.
            john.Send(HttpMethod.Delete, $"api/auth/users/PutAsync/{id}").Expect(HttpStatusCode.OK);
            john.Send(HttpMethod.Delete, "api/Users/999999").Expect(HttpStatusCode.BadRequest);
        }
    }
}
