/*
 * HTTP tests of reading assessments and team assessments against the running program and its seed,
 * plus two helpers the other test classes share. Teams.Create makes a uniquely named team, so
 * tests do not collide in the shared database. Assessments.AnswerAll fills a started team
 * assessment's JSON in place, so that the same object can be posted back to submit. The visibility
 * test starts an assessment as John, checks who lists and opens it, submits, starts a retake and
 * checks again.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SOLLALIO.Galileo.Tests.Http
{
    public class AssessmentJobTests
    {
        [Fact]
        public void Assessments_are_read_by_id_with_unknown_and_disabled_ones_refused()
        {
            var john = Api.JohnDoe();

            Assert.Equal("Dojo Maturity Model for IT", (string)john.Send(HttpMethod.Get, "api/assessments/3").Expect(HttpStatusCode.OK).Json()["Name"]);
            john.Send(HttpMethod.Get, "api/assessments/99").Expect(HttpStatusCode.NotFound);
            john.Send(HttpMethod.Get, "api/assessments/2").Expect(HttpStatusCode.InternalServerError);
            john.Send(HttpMethod.Get, "api/assessments/99/teamAssessments").Expect(HttpStatusCode.NotFound);
            john.Send(HttpMethod.Get, "api/assessments/3/teamAssessments/999999").Expect(HttpStatusCode.NotFound);
        }

        [Fact]
        public void Team_assessments_are_shown_to_the_team_and_once_completed_to_the_view_all_role()
        {
            var john = Api.JohnDoe();
            var alice = Api.AliceSmith();
            var admin = Api.Administrator();
            var team = Teams.Create(john);
            var started = john.Send(HttpMethod.Post, $"api/teams/{team}/assessments/3/start").Expect(HttpStatusCode.OK).Json();
            var id = (int)started["TeamAssessmentId"];
            // Re-reads the list on each call, so it reflects the state after each step below.
            Func<HttpClient, bool> listed = client =>
                client.Send(HttpMethod.Get, "api/assessments/3/teamAssessments").Expect(HttpStatusCode.OK).Json()
                      .Any(t => (int)t["TeamAssessmentId"] == id);

            Assert.True(listed(john));
            Assert.False(listed(alice));
            // Before submission the administrator does not list the unfinished one, yet may open
            // it by id, while Alice, outside the team, gets BadRequest.
            Assert.False(listed(admin));
            alice.Send(HttpMethod.Get, $"api/assessments/3/teamAssessments/{id}").Expect(HttpStatusCode.BadRequest);
            admin.Send(HttpMethod.Get, $"api/assessments/3/teamAssessments/{id}").Expect(HttpStatusCode.OK);

            Assessments.AnswerAll(started);
            john.Send(HttpMethod.Post, $"api/teams/{team}/assessments/3/submit", started).Expect(HttpStatusCode.OK);
            // Starting again after submission gives a new id, the retake.
            var retake = (int)john.Send(HttpMethod.Post, $"api/teams/{team}/assessments/3/start").Expect(HttpStatusCode.OK).Json()["TeamAssessmentId"];

            Assert.True(listed(admin));
            Assert.False(listed(alice));
            var mine = john.Send(HttpMethod.Get, "api/assessments/3/teamAssessments").Json().Where(t => (int)t["TeamId"] == team).ToList();
            // The team's own list puts the unfinished retake before the completed one.
            Assert.Equal(new[] { retake, id }, mine.Select(t => (int)t["TeamAssessmentId"]));
            var details = john.Send(HttpMethod.Get, $"api/assessments/3/teamAssessments/{id}").Expect(HttpStatusCode.OK).Json();
            Assert.NotEmpty(details["Questions"]);
            Assert.NotEmpty(details["CategoryResults"]);
        }

        [Fact]
        public void Creating_changing_and_deleting_assessments_is_refused()
        {
            var john = Api.JohnDoe();

            john.Send(HttpMethod.Post, "api/Assessment", "x").Expect(HttpStatusCode.Unauthorized);
            john.Send(HttpMethod.Put, "api/Assessment/1", "x").Expect(HttpStatusCode.Unauthorized);
            john.Send(HttpMethod.Delete, "api/Assessment/1").Expect(HttpStatusCode.Unauthorized);
        }
    }

    static class Teams
    {
        /// <summary>
        /// A new team with the caller as its first member; returns its id.
        /// </summary>
        public static int Create(HttpClient client)
        {
            // Twelve hex characters of a new Guid keep team names apart across runs against the
            // same database.
            var name = "Team " + Guid.NewGuid().ToString("N").Substring(0, 12);
            return (int)client.Send(HttpMethod.Post, "api/teams", new { Name = name, Info = "test" }).Expect(HttpStatusCode.Created).Json()["Id"];
        }
    }

    static class Assessments
    {
        /// <summary>
        /// Selects, for every question, the last answer that is not "Not Applicable".
        /// </summary>
        public static void AnswerAll(JToken teamAssessment)
        {
            foreach (var question in teamAssessment["Questions"])
                question["SelectedAnswerId"] = question["Answers"].Last(a => (string)a["AnswerText"] != "Not Applicable")["AnswerId"];
        }
    }
}
