// Stand-in for the Swashbuckle.Core package (EnableSwagger, SingleApiVersion, IncludeXmlComments,
// EnableSwaggerUi), written here because no package registry reachable from this project serves
// Swashbuckle. Only the members the app calls; the document is built from Web API's ApiExplorer.
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace Swashbuckle.Application
{
    public static class HttpConfigurationExtensions
    {
        /// <summary>
        /// Maps "swagger/docs/{apiVersion}", which answers a Swagger 2.0 document built, at request
        /// time, from the configuration's ApiExplorer.
        /// </summary>
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration httpConfig,
                                                                Action<SwaggerDocsConfig> configure)
        {
            if (httpConfig == null) throw new ArgumentNullException(nameof(httpConfig));
            var docsConfig = new SwaggerDocsConfig();
            configure?.Invoke(docsConfig);
            httpConfig.Routes.MapHttpRoute(
                name: "swagger_docs",
                routeTemplate: "swagger/docs/{apiVersion}",
                defaults: null,
                constraints: null,
                handler: new SwaggerDocsHandler(httpConfig, docsConfig));
            return new SwaggerEnabledConfiguration(httpConfig, docsConfig);
        }
    }

    public class SwaggerDocsConfig
    {
        internal string Version { get; private set; } = "v1";
        internal string Title { get; private set; } = "API";
        internal List<string> XmlCommentsPaths { get; } = new List<string>();

        /// <summary>Describes the single API version served at swagger/docs/{version}.</summary>
        public void SingleApiVersion(string version, string title)
        {
            Version = version;
            Title = title;
        }

        /// <summary>Adds an XML documentation file (a missing file is skipped).</summary>
        public void IncludeXmlComments(string filePath)
        {
            XmlCommentsPaths.Add(filePath);
        }
    }

    public class SwaggerEnabledConfiguration
    {
        private readonly HttpConfiguration _httpConfig;
        private readonly SwaggerDocsConfig _docsConfig;

        internal SwaggerEnabledConfiguration(HttpConfiguration httpConfig, SwaggerDocsConfig docsConfig)
        {
            _httpConfig = httpConfig;
            _docsConfig = docsConfig;
        }

        /// <summary>Maps "swagger/ui/{*assetPath}"; "swagger/ui/index" is a page listing the operations.</summary>
        public void EnableSwaggerUi(Action<SwaggerUiConfig> configure = null)
        {
            configure?.Invoke(new SwaggerUiConfig());
            _httpConfig.Routes.MapHttpRoute(
                name: "swagger_ui",
                routeTemplate: "swagger/ui/{*assetPath}",
                defaults: null,
                constraints: null,
                handler: new SwaggerUiHandler(_docsConfig.Version, _docsConfig.Title));
        }
    }

    /// <summary>Settings of the UI page; the app sets none.</summary>
    public class SwaggerUiConfig
    {
    }
}
