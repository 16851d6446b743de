/*
 * Registers the global exception filter, the JSON formatter settings and the routes;
 * Application_Start calls it before logging is set up.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using SOLLALIO.Galileo.WebAPI.Filters;

namespace SOLLALIO.Galileo.WebAPI
{
    [ExcludeFromCodeCoverage]
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {

            config.Filters.Add(new ExceptionHandlerAttribute("SOLLALIO.Galileo.WebAPI"));
			config.Formatters.JsonFormatter.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
		    config.Formatters.JsonFormatter.SerializerSettings.DateFormatHandling = DateFormatHandling.IsoDateFormat;
		    config.Formatters.JsonFormatter.SerializerSettings.DateTimeZoneHandling = DateTimeZoneHandling.Utc;
		    // JSON is also returned to clients whose Accept header asks for text/html, such as
		    // browsers.
		    config.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));
            // Web API routes
            config.MapHttpAttributeRoutes();

            // Fallback after attribute routes: api/teams/5 goes to TeamsController with id 5, and
            // id may be left out.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
