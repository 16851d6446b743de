/*
 * Hooks the ASP.NET application lifecycle for this Web API. At start it builds the Unity
 * container, registers routes and filters, sets up logging, and then overrides the JSON serializer
 * settings and removes the XML formatter, so responses are JSON only. Each new session gets a
 * fresh Guid under "Identifier", which the database log listener reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Web.SessionState;
using NLog;
using SOLLALIO.Galileo.WebAPI.Filters;

namespace SOLLALIO.Galileo.WebAPI
{
	public class WebApiApplication : System.Web.HttpApplication
	{
		protected static Logger logger = LogManager.GetCurrentClassLogger();

		protected void Application_BeginRequest()
		{
		    // A cross-origin preflight (OPTIONS with an Origin header) has its response flushed as
		    // the request begins; the request itself is not ended here.
		    if (Request.Headers.AllKeys.Contains("Origin") && Request.HttpMethod == "OPTIONS")
		    {
		        Response.Flush();
		    }
		}

		protected void Application_Error(object sender, EventArgs e)
		{
			var ex = Server.GetLastError();

			if (ex != null)
			{
				logger.Fatal(ex, "Uncaught application exception.");
			}
		}

		protected void Application_PostAuthorizeRequest()
		{
			// Web API requests get no session by default; forcing it here lets Session_Start run
			// and store the identifier.
			HttpContext.Current.SetSessionStateBehavior(SessionStateBehavior.Required);
		}

		protected void Application_Start()
		{
			UnityConfig.RegisterComponents();
			GlobalConfiguration.Configure(WebApiConfig.Register);
			GlobalConfiguration.Configure(LoggingConfig.Register);
            GlobalConfiguration.Configuration.Formatters.JsonFormatter.SerializerSettings.ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore;
            GlobalConfiguration.Configuration.Formatters.JsonFormatter.SerializerSettings.PreserveReferencesHandling = Newtonsoft.Json.PreserveReferencesHandling.None;
            GlobalConfiguration.Configuration.Formatters.JsonFormatter.SerializerSettings.DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat;
            GlobalConfiguration.Configuration.Formatters.JsonFormatter.SerializerSettings.Formatting = Newtonsoft.Json.Formatting.Indented;
            GlobalConfiguration.Configuration.Formatters.Remove(GlobalConfiguration.Configuration.Formatters.XmlFormatter);
		}

		protected void Session_Start(object sender, EventArgs e)
		{
			HttpContext.Current.Session["Identifier"] = Guid.NewGuid();
		}
	}
}
