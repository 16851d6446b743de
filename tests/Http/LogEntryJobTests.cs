/*
 * HTTP tests of the application log entry store: create, read, update and delete through both the
 * plain and async routes, and an error a controller logs itself being stored with session details.
 * The CRUD test runs anonymously, so these routes are expected to need no sign-in.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace SOLLALIO.Galileo.Tests.Http
{
    public class LogEntryJobTests
    {
        [Fact]
        public void Log_entries_are_created_read_updated_and_deleted()
        {
            var client = Api.Anonymous();
            var entry = new { EventId = 4242, Timestamp = DateTime.UtcNow, Source = "tests", Message = "created", Level = 2 };

            var id = (int)client.Send(HttpMethod.Post, "api/ApplicationLogEntries", entry).Expect(HttpStatusCode.OK).Json()["Id"];
            Assert.Equal("created", (string)client.Send(HttpMethod.Get, $"api/ApplicationLogEntries/{id}").Expect(HttpStatusCode.OK).Json()["Message"]);
            Assert.Contains(client.Send(HttpMethod.Get, "api/ApplicationLogEntries").Expect(HttpStatusCode.OK).Json(), e => (int)e["Id"] == id);
            // A new entry posted with an Id already set is refused.
            client.Send(HttpMethod.Post, "api/ApplicationLogEntries", new { Id = 7, EventId = 1, Source = "tests", Message = "m" }).Expect(HttpStatusCode.BadRequest);

            client.Send(HttpMethod.Put, $"api/ApplicationLogEntries/{id}", new { Id = id, EventId = 4243, Timestamp = DateTime.UtcNow, Source = "tests", Message = "updated" }).Expect(HttpStatusCode.OK);
            Assert.Equal(4243, (int)client.Send(HttpMethod.Get, $"api/ApplicationLogEntries/async/{id}").Expect(HttpStatusCode.OK).Json()["EventId"]);
            // The Id in the body must match the route id.
            client.Send(HttpMethod.Put, $"api/ApplicationLogEntries/{id}", new { Id = id + 1, Source = "tests", Message = "m" }).Expect(HttpStatusCode.BadRequest);

            client.Send(HttpMethod.Delete, $"api/ApplicationLogEntries/{id}").Expect(HttpStatusCode.OK);
            // After deletion, and for id 0, a read is BadRequest rather than NotFound.
            client.Send(HttpMethod.Get, $"api/ApplicationLogEntries/{id}").Expect(HttpStatusCode.BadRequest);
            client.Send(HttpMethod.Get, "api/ApplicationLogEntries/0").Expect(HttpStatusCode.BadRequest);
            var asyncId = (int)client.Send(HttpMethod.Post, "api/ApplicationLogEntries/async", entry).Expect(HttpStatusCode.OK).Json()["Id"];
            client.Send(HttpMethod.Delete, $"api/ApplicationLogEntries/async/{asyncId}").Expect(HttpStatusCode.OK);
        }

        [Fact]
        public void An_error_logged_by_a_controller_is_stored_with_its_session_details()
        {
            var client = Api.JohnDoe();
            // A random id in this range is very unlikely to be a user, and the logged message
            // quotes it, so Single below finds only this test's entry among all stored ones.
            var missing = new Random().Next(1000000, 9000000);

            client.Send(HttpMethod.Get, $"api/auth/users/{missing}").Expect(HttpStatusCode.BadRequest);

            var logged = Api.Anonymous().Send(HttpMethod.Get, "api/ApplicationLogEntries").Json()
                            .Single(e => ((string)e["Message"]).Contains($"'{missing}'"));
            Assert.Equal(1021, (int)logged["EventId"]);
            Assert.Equal(1, (int)logged["Level"]); // Error
            // SessionDetails come from the request that caused the error.
            Assert.Contains("Session", (string)logged["SessionDetails"]);
        }
    }
}
