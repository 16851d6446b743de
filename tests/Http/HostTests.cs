/*
 * Smoke tests that the program answers: the assessment list needs a signed-in account, and the
 * Swagger document, open to anonymous callers, lists the controllers' routes and a summary for
 * team creation.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace SOLLALIO.Galileo.Tests.Http
{
    public class HostTests
    {
        [Fact]
        public void Assessments_answer_a_signed_in_account_and_refuse_an_anonymous_one()
        {
            var assessments = Api.JohnDoe().Send(HttpMethod.Get, "api/assessments").Expect(HttpStatusCode.OK).Json();

            // Exactly these two names, in this order, are expected from the seed.
            Assert.Equal(new[] { "Dev Ops Playbook Assessment", "Dojo Maturity Model for IT" },
                         assessments.Select(a => (string)a["Name"]));
            Api.Anonymous().Send(HttpMethod.Get, "api/assessments").Expect(HttpStatusCode.Unauthorized);
        }

        [Fact]
        public void Swagger_lists_the_controllers_routes()
        {
            var paths = Api.Anonymous().Send(HttpMethod.Get, "swagger/docs/v1").Expect(HttpStatusCode.OK).Json()["paths"];

            foreach (var path in new[] { "/api/assessments", "/api/teams/{id}", "/api/playbooks/{id}", "/api/auth/users/{id}",
                                         "/api/auth/ResetUserSecurity", "/api/ApplicationLogEntries" })
                Assert.NotNull(paths[path]);
            Assert.Equal("Creates a new team", (string)paths["/api/teams"]["post"]["summary"]);
        }
    }
}
