using System;
using System.Data.SQLite;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SOLLALIO.Galileo.Tests.Http
{
    /// <summary>
    /// Requests to the started program (test.sh sets GALILEO_URL and GALILEO_DB), signed in with
    /// accounts of the directory stand-in.
    /// </summary>
    public static class Api
    {
        static readonly Uri BaseAddress = new Uri(Environment.GetEnvironmentVariable("GALILEO_URL") ?? "http://127.0.0.1:8080/");

        public static HttpClient Anonymous() => new HttpClient { BaseAddress = BaseAddress };

        /// <summary>
        /// A client for the account, whose user is created from the directory on first use.
        /// </summary>
        public static HttpClient SignedIn(string account, string password)
        {
            var client = Anonymous();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes(account + ":" + password)));
            client.Send(HttpMethod.Get, "api/auth/users/me").Expect(HttpStatusCode.OK);
            return client;
        }

        public static HttpClient JohnDoe() => SignedIn(@"NA\jdoe", "john123");
        public static HttpClient AliceSmith() => SignedIn(@"NA\asmith", "alice123");

        /// <summary>
        /// The administrator, given the seeded ADMIN role through the directory: the role is mapped to
        /// NA\GalileoAdmins in the database, as an operator would, and the program applies it.
        /// </summary>
        public static HttpClient Administrator()
        {
            using (var connection = new SQLiteConnection("Data Source=" + Environment.GetEnvironmentVariable("GALILEO_DB")))
            using (var command = new SQLiteCommand("UPDATE Role SET AuthenticationProviderType = 1, AuthenticationProviderIdentifier = @groups WHERE Name = @role", connection))
            {
                command.Parameters.AddWithValue("@groups", @"NA\GalileoAdmins;");
                command.Parameters.AddWithValue("@role", "ADMIN");
                connection.Open();
                command.ExecuteNonQuery();
            }
            var client = SignedIn(@"NA\admin", "admin123");
            client.Send(HttpMethod.Get, "api/auth/ApplyDefaultSecurity").Expect(HttpStatusCode.OK);
            return client;
        }

        public static HttpResponseMessage Send(this HttpClient client, HttpMethod method, string path, object body = null)
        {
            var request = new HttpRequestMessage(method, path);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            return client.SendAsync(request).Result;
        }

        public static HttpResponseMessage Expect(this HttpResponseMessage response, HttpStatusCode status)
        {
            Assert.True(status == response.StatusCode,
                $"{response.RequestMessage.Method} {response.RequestMessage.RequestUri}: expected {status}, got {response.StatusCode} {response.Content.ReadAsStringAsync().Result}");
            return response;
        }

        public static JToken Json(this HttpResponseMessage response) => JToken.Parse(response.Content.ReadAsStringAsync().Result);
    }
}
