/*
 * HTTP test of one team's path through an assessment: starting it, saving partial answers,
 * submitting once every question is answered, sharing it, and the order of the team's assessment
 * list. Alice, outside the team, is refused saving, and may share only after submission.
 */
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace SOLLALIO.Galileo.Tests.Http
{
    public class TakingAssessmentJobTests
    {
        [Fact]
        public void A_team_starts_saves_submits_and_shares_an_assessment()
        {
            var john = Api.JohnDoe();
            var alice = Api.AliceSmith();
            var team = Teams.Create(john);
            var path = $"api/teams/{team}/assessments/1";

            var started = john.Send(HttpMethod.Post, path + "/start").Expect(HttpStatusCode.OK).Json();
            var id = (int)started["TeamAssessmentId"];
            Assert.Equal("John Doe", (string)started["Owner"]);
            Assert.All(started["Questions"], q => Assert.Equal(0, (int)q["SelectedAnswerId"]));
            // Starting again while unfinished returns the same team assessment, not a new one.
            Assert.Equal(id, (int)john.Send(HttpMethod.Post, path + "/start").Json()["TeamAssessmentId"]);

            var first = started["Questions"].First();
            first["SelectedAnswerId"] = first["Answers"].First()["AnswerId"];
            first["Comment"] = "first thoughts";
            john.Send(HttpMethod.Post, path + "/save", started).Expect(HttpStatusCode.OK);
            alice.Send(HttpMethod.Post, path + "/save", started).Expect(HttpStatusCode.BadRequest);
            // With only one question answered, submission is refused.
            john.Send(HttpMethod.Post, path + "/submit", started).Expect(HttpStatusCode.BadRequest);
            // Sharing is refused before submission, though the same call succeeds once it is
            // completed.
            alice.Send(HttpMethod.Post, path + "/share").Expect(HttpStatusCode.BadRequest);
            var saved = john.Send(HttpMethod.Get, path).Expect(HttpStatusCode.OK).Json();
            Assert.Equal("first thoughts", (string)saved["Questions"].Single(q => (int)q["QuestionId"] == (int)first["QuestionId"])["Comment"]);
            // Score stays null until submission.
            Assert.Null((double?)saved["Score"]);

            Assessments.AnswerAll(started);
            john.Send(HttpMethod.Post, path + "/submit", started).Expect(HttpStatusCode.OK);
            var submitted = john.Send(HttpMethod.Get, path).Expect(HttpStatusCode.OK).Json();
            Assert.NotNull((string)submitted["Completed"]);
            // With every question answered by AnswerAll, the score is expected between 0.01 and 1,
            // with six category results.
            Assert.InRange((double)submitted["Score"], 0.01, 1);
            Assert.Equal(6, submitted["CategoryResults"].Count());
            Assert.Contains(john.Send(HttpMethod.Get, $"api/teams/{team}/assessments").Expect(HttpStatusCode.OK).Json(),
                            a => (string)a["Name"] == "Dev Ops Playbook Assessment" && a["TeamAssessments"].Any(t => (int)t["TeamAssessmentId"] == id));

            alice.Send(HttpMethod.Post, path + "/share").Expect(HttpStatusCode.OK);
            // Once shared, the team assessment appears in Alice's list for assessment 1.
            Assert.Contains(alice.Send(HttpMethod.Get, "api/assessments/1/teamAssessments").Json(), t => (int)t["TeamAssessmentId"] == id);
            // An unknown team, or an assessment the team has not taken, is NotFound.
            john.Send(HttpMethod.Get, "api/teams/999999/assessments").Expect(HttpStatusCode.NotFound);
            john.Send(HttpMethod.Get, $"api/teams/{team}/assessments/3").Expect(HttpStatusCode.NotFound);

            // Only this team's assessments order its list: its unfinished Dojo comes before its
            // completed Dev Ops, whatever another team has left unfinished.
            john.Send(HttpMethod.Post, $"api/teams/{Teams.Create(john)}/assessments/1/start").Expect(HttpStatusCode.OK);
            john.Send(HttpMethod.Post, $"api/teams/{team}/assessments/3/start").Expect(HttpStatusCode.OK);
            Assert.Equal(new[] { "Dojo Maturity Model for IT", "Dev Ops Playbook Assessment" },
                         john.Send(HttpMethod.Get, $"api/teams/{team}/assessments").Json().Select(a => (string)a["Name"]));
        }
    }
}
