/*
 * Drives the teams HTTP endpoints end to end as one signed-in user, covering creation, reading,
 * search by name and renaming. Each test checks both the success responses and the status codes
 * returned for rejected input. Team names carry a fresh GUID fragment, so teams left behind by
 * earlier runs cannot collide with them.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace SOLLALIO.Galileo.Tests.Http
{
    public class TeamJobTests
    {
        [Fact]
        public void A_team_is_created_read_and_found_by_any_word_of_its_name()
        {
            var john = Api.JohnDoe();
            // Ten hex characters of a new GUID make the name unique, so the search and
            // duplicate-name checks below see only this run's team.
            var word = Guid.NewGuid().ToString("N").Substring(0, 10);

            var created = john.Send(HttpMethod.Post, "api/teams", new { Name = "Rocket " + word, Info = "platform" }).Expect(HttpStatusCode.Created);
            var id = (int)created.Json()["Id"];
            Assert.EndsWith("/api/teams/" + id, created.Headers.Location.ToString());
            Assert.Equal("platform", (string)john.Send(HttpMethod.Get, $"api/teams/{id}").Expect(HttpStatusCode.OK).Json()["Info"]);
            // The search text "nomatch WORD" has one word that matches nothing and one upper-cased
            // word from the name. A hit therefore shows that a single matching word is enough and
            // that matching ignores case.
            Assert.Contains(john.Send(HttpMethod.Get, $"api/teams/search?name=nomatch%20{word.ToUpper()}").Expect(HttpStatusCode.OK).Json(),
                            t => (int)t["Id"] == id);
            // A whole new GUID appears in no team name, so the result is empty.
            Assert.Empty(john.Send(HttpMethod.Get, "api/teams/search?name=" + Guid.NewGuid().ToString("N")).Json());

            // The same name with only its case changed is refused, so name uniqueness ignores
            // case.
            john.Send(HttpMethod.Post, "api/teams", new { Name = "ROCKET " + word.ToUpper() }).Expect(HttpStatusCode.BadRequest);
            john.Send(HttpMethod.Post, "api/teams").Expect(HttpStatusCode.BadRequest);
        }

        [Fact]
        public void A_team_is_renamed_unless_unknown_or_the_name_is_taken()
        {
            var john = Api.JohnDoe();
            var id = Teams.Create(john);
            // A second team is created only so that its name is taken, which lets the rename below
            // collide with it.
            var other = (string)john.Send(HttpMethod.Get, $"api/teams/{Teams.Create(john)}").Json()["Name"];
            var name = "Renamed " + Guid.NewGuid().ToString("N").Substring(0, 10);

            john.Send(HttpMethod.Put, $"api/teams/{id}", new { Id = id, Name = name, Info = "new" }).Expect(HttpStatusCode.OK);
            Assert.Equal(name, (string)john.Send(HttpMethod.Get, $"api/teams/{id}").Json()["Name"]);
            john.Send(HttpMethod.Put, $"api/teams/{id}", new { Id = id, Name = other }).Expect(HttpStatusCode.BadRequest);
            // An unknown id gives 404 here, while a taken name or a missing body gives 400.
            john.Send(HttpMethod.Put, "api/teams/999999", new { Id = 999999, Name = "Nobody's" }).Expect(HttpStatusCode.NotFound);
            john.Send(HttpMethod.Put, $"api/teams/{id}").Expect(HttpStatusCode.BadRequest);
        }
    }
}
