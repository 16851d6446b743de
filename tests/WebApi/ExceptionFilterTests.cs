/*
 * Runs two exception filters on a failed action. Only the ExceptionHandlerAttribute call may log,
 * as one Fatal entry with the given event id. Both filters must answer 500 with a body that omits
 * the exception's message. A listener is added under a unique name for the run and removed in
 * finally, so the process-wide LogProvider keeps no trace of it.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using SOLLALIO.Framework.Logging;
using SOLLALIO.Galileo.Tests.Framework;
using SOLLALIO.Galileo.WebAPI.Filters;
using Xunit;

namespace SOLLALIO.Galileo.Tests.WebApi
{
    public class ExceptionFilterTests
    {
        /// <summary>
        /// Each call builds a new context, so the two filters never share a response. The message
        /// contains "password" so that the body checks below can search for it.
        /// </summary>
        static HttpActionExecutedContext Failed() => new HttpActionExecutedContext(
            new HttpActionContext { ControllerContext = new HttpControllerContext { Request = new HttpRequestMessage() } },
            new InvalidOperationException("connection string with a password"));

        [Fact]
        public void Unhandled_exceptions_are_logged_and_answer_500_without_their_details()
        {
            var listener = new RecordingListener { Level = LogLevel.Error };
            // A GUID name lets the listener be removed without touching any other registered
            // listener.
            var name = Guid.NewGuid().ToString();
            LogProvider.Instance.AddListener(name, listener);
            var handled = Failed();
            var filtered = Failed();
            try
            {
                new ExceptionHandlerAttribute("tests", 1000, "Exception occurred in tests").OnException(handled);
                new FilterUnhandledExceptionsAttribute().OnException(filtered);
            }
            finally
            {
                LogProvider.Instance.RemoveListener(name);
            }

            // Exactly one entry across both filters means FilterUnhandledExceptionsAttribute wrote
            // nothing to this listener.
            var entry = Assert.Single(listener.Entries);
            Assert.Equal(LogLevel.Fatal, entry.Level);
            Assert.Equal(1000, entry.EventId);
            // Assert.Same checks that the logged exception is the very instance carried by the
            // handled context.
            Assert.Same(handled.Exception, entry.Exception);
            foreach (var context in new[] { handled, filtered })
            {
                Assert.Equal(HttpStatusCode.InternalServerError, context.Response.StatusCode);
                Assert.DoesNotContain("password", context.Response.Content.ReadAsStringAsync().Result);
            }
        }
    }
}
