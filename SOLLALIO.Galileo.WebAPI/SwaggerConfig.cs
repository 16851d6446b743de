using System;
using System.Web.Http;
using WebActivatorEx;
using SOLLALIO.Galileo.WebAPI;
using Swashbuckle.Application;
using System.Diagnostics.CodeAnalysis;

[assembly: PreApplicationStartMethod(typeof(SwaggerConfig), "Register")]

namespace SOLLALIO.Galileo.WebAPI
{
    /// <summary>
    /// Class to configure Swagger formatting.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SwaggerConfig
    {
        /// <summary>
        /// The assembly attribute runs this before Application_Start, so Swagger is registered
        /// ahead of the routes and formatters.
        /// </summary>
        public static void Register()
        {
            var thisAssembly = typeof(SwaggerConfig).Assembly;

            GlobalConfiguration.Configuration
                .EnableSwagger(c =>
                    {
                        // "v1" becomes the version segment in the generated document's route.
                        c.SingleApiVersion("v1", "SOLLALIO.Galileo.WebAPI");
                        c.IncludeXmlComments(GetXmlCommentsPath());
                    })
                .EnableSwaggerUi(c =>
                    {
                    });
        }

        /// <summary>
        /// Retrieves the path to the framework XML documentation comments file.
        /// </summary>
        /// <returns>File Path for XML Comments</returns>
        private static string GetXmlCommentsPath()
        {
            // The XML documentation file must be built into bin under this exact name for the
            // comments to appear.
            return String.Format(@"{0}\bin\SOLLALIO.Galileo.WebAPI.XML", AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
