/*
 * HTTP tests of playbooks, built from a submitted team assessment and holding commitments.
 * SubmittedTeam gives each test a fresh team that has submitted assessment 1, which creating a
 * playbook needs. The first test walks one playbook through creation, commitment edits, a
 * whole-playbook update and deletes. The second checks who may see or change it, how sharing makes
 * Alice its owner, and how a retake archives it while its commitments move to a new playbook.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SOLLALIO.Galileo.Tests.Http
{
    public class PlaybookJobTests
    {
        /// <summary>
        /// A new team of the client's that has submitted the Dev Ops assessment; returns the team id.
        /// </summary>
        static int SubmittedTeam(HttpClient client)
        {
            var team = Teams.Create(client);
            var started = client.Send(HttpMethod.Post, $"api/teams/{team}/assessments/1/start").Expect(HttpStatusCode.OK).Json();
            Assessments.AnswerAll(started);
            client.Send(HttpMethod.Post, $"api/teams/{team}/assessments/1/submit", started).Expect(HttpStatusCode.OK);
            return team;
        }

        [Fact]
        public void A_playbook_is_built_from_a_submitted_assessment_and_its_commitments_edited()
        {
            var john = Api.JohnDoe();
            var alice = Api.AliceSmith();
            var team = SubmittedTeam(john);
            // The team assessment as read back is posted unchanged as the body that creates the
            // playbook.
            var teamAssessment = john.Send(HttpMethod.Get, $"api/teams/{team}/assessments/1").Json();

            var created = john.Send(HttpMethod.Post, "api/playbooks", teamAssessment).Expect(HttpStatusCode.Created);
            var id = (int)created.Json()["Id"];
            Assert.EndsWith("/api/playbooks/" + id, created.Headers.Location.ToString());
            // A second playbook from the same team assessment is refused.
            john.Send(HttpMethod.Post, "api/playbooks", teamAssessment).Expect(HttpStatusCode.BadRequest);
            Assert.Contains(john.Send(HttpMethod.Get, "api/playbooks").Expect(HttpStatusCode.OK).Json(), p => (int)p["Id"] == id);
            Assert.Contains(john.Send(HttpMethod.Get, "api/assessments/1/playbooks").Expect(HttpStatusCode.OK).Json(), p => (int)p["Id"] == id);

            var commitment = john.Send(HttpMethod.Post, $"api/playbooks/{id}/commitments",
                new { Name = "Adopt CI", Description = "every commit builds", CategoryId = 1, QuestionId = 1, Status = "InProgress" }).Expect(HttpStatusCode.OK).Json();
            var commitmentId = (int)commitment["Id"];
            Assert.True(commitmentId > 0);
            // Status is posted as a name and read back as a number.
            commitment["Status"] = "Complete";
            john.Send(HttpMethod.Put, $"api/playbooks/{id}/commitments/{commitmentId}", commitment).Expect(HttpStatusCode.OK);
            // The route's commitment id must match the body's; Alice, outside the team, is refused
            // too.
            john.Send(HttpMethod.Put, $"api/playbooks/{id}/commitments/{commitmentId + 1}", commitment).Expect(HttpStatusCode.BadRequest);
            alice.Send(HttpMethod.Put, $"api/playbooks/{id}/commitments/{commitmentId}", commitment).Expect(HttpStatusCode.BadRequest);

            var playbook = john.Send(HttpMethod.Get, $"api/playbooks/{id}").Expect(HttpStatusCode.OK).Json();
            Assert.Equal(0, (int)playbook["Commitments"].Single()["Status"]); // Complete
            Assert.NotEmpty(playbook["TeamAssessment"]["CategoryResults"]);
            playbook["Commitments"].Single()["Name"] = "Adopt CI everywhere";
            // A whole-playbook update also changes the commitments inside it, as the re-read
            // shows.
            john.Send(HttpMethod.Put, $"api/playbooks/{id}", playbook).Expect(HttpStatusCode.OK);
            john.Send(HttpMethod.Put, $"api/playbooks/{id + 1}", playbook).Expect(HttpStatusCode.BadRequest);
            Assert.Equal("Adopt CI everywhere", (string)john.Send(HttpMethod.Get, $"api/playbooks/{id}").Json()["Commitments"].Single()["Name"]);

            john.Send(HttpMethod.Delete, $"api/playbooks/{id}/commitments/{commitmentId}").Expect(HttpStatusCode.OK);
            Assert.Empty(john.Send(HttpMethod.Get, $"api/playbooks/{id}").Json()["Commitments"]);
            // A delete under an unknown playbook is NotFound; the singular api/Playbook route
            // refuses deletion.
            john.Send(HttpMethod.Delete, $"api/playbooks/999999/commitments/{commitmentId}").Expect(HttpStatusCode.NotFound);
            john.Send(HttpMethod.Delete, $"api/Playbook/{id}").Expect(HttpStatusCode.Unauthorized);
        }

        [Fact]
        public void Only_the_team_the_owner_and_the_view_all_role_see_or_edit_and_archived_playbooks_are_read_only()
        {
            var john = Api.JohnDoe();
            var alice = Api.AliceSmith();
            var admin = Api.Administrator();
            var team = SubmittedTeam(john);
            john.Send(HttpMethod.Post, "api/playbooks", john.Send(HttpMethod.Get, $"api/teams/{team}/assessments/1").Json()).Expect(HttpStatusCode.Created);
            // The playbook id is read from the team assessment's PlaybookId, not from the create
            // response.
            var id = (int)john.Send(HttpMethod.Get, $"api/teams/{team}/assessments/1").Json()["PlaybookId"];
            // Only a name and CategoryId; this commitment is the one expected to be carried to the
            // retake's playbook.
            john.Send(HttpMethod.Post, $"api/playbooks/{id}/commitments", new { Name = "Pair", CategoryId = 2 }).Expect(HttpStatusCode.OK);

            alice.Send(HttpMethod.Get, $"api/playbooks/{id}").Expect(HttpStatusCode.BadRequest);
            Assert.DoesNotContain(alice.Send(HttpMethod.Get, "api/playbooks").Json(), p => (int)p["Id"] == id);
            admin.Send(HttpMethod.Get, $"api/playbooks/{id}").Expect(HttpStatusCode.OK);
            john.Send(HttpMethod.Get, "api/playbooks/999999").Expect(HttpStatusCode.NotFound);
            var aliceId = (int)alice.Send(HttpMethod.Get, "api/auth/users/me").Json()["Id"];
            var playbook = john.Send(HttpMethod.Get, $"api/playbooks/{id}").Json();
            // Alice cannot update it, and writing her own id into OwnerId does not change that;
            // the share call below does.
            alice.Send(HttpMethod.Put, $"api/playbooks/{id}", playbook).Expect(HttpStatusCode.BadRequest);
            playbook["OwnerId"] = aliceId;
            alice.Send(HttpMethod.Put, $"api/playbooks/{id}", playbook).Expect(HttpStatusCode.BadRequest);

            // Sharing, done by Alice herself, makes her the owner and returns the playbook.
            var shared = alice.Send(HttpMethod.Post, $"api/playbooks/{id}/share").Expect(HttpStatusCode.OK).Json();
            Assert.Equal(id, (int)shared["Id"]);
            // John, in the team, may still update after Alice owns it.
            john.Send(HttpMethod.Put, $"api/playbooks/{id}", playbook).Expect(HttpStatusCode.OK);
            Assert.True((bool)alice.Send(HttpMethod.Get, $"api/playbooks/{id}").Json()["IsOwnedByMe"]);

            var retake = john.Send(HttpMethod.Post, $"api/teams/{team}/assessments/1/start").Expect(HttpStatusCode.OK).Json();
            Assessments.AnswerAll(retake);
            john.Send(HttpMethod.Post, $"api/teams/{team}/assessments/1/submit", retake).Expect(HttpStatusCode.OK);
            // Submitting a retake archives the old playbook: it then refuses updates and new
            // commitments.
            var archived = alice.Send(HttpMethod.Get, $"api/playbooks/{id}").Json();
            Assert.True((bool)archived["IsArchived"]);
            alice.Send(HttpMethod.Put, $"api/playbooks/{id}", archived).Expect(HttpStatusCode.BadRequest);
            alice.Send(HttpMethod.Post, $"api/playbooks/{id}/commitments", new { Name = "More", CategoryId = 2 }).Expect(HttpStatusCode.BadRequest);
            // Read by the retake's TeamAssessmentId, the carried playbook is not archived and
            // holds the Pair commitment.
            var carried = alice.Send(HttpMethod.Get, $"api/playbooks/{(int)retake["TeamAssessmentId"]}").Expect(HttpStatusCode.OK).Json();
            Assert.False((bool)carried["IsArchived"]);
            Assert.Equal("Pair", (string)carried["Commitments"].Single()["Name"]);
        }
    }
}
