// Stand-in for the Swashbuckle.Core package (the swagger/ui page), written here because no
// package registry reachable from this project serves Swashbuckle. Instead of the original
// bundled swagger-ui assets, "swagger/ui/index" is one plain page that lists the operations.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace Swashbuckle.Application
{
    internal sealed class SwaggerUiHandler : HttpMessageHandler
    {
        private readonly string _html;

        public SwaggerUiHandler(string version, string title)
        {
            _html = Page
                .Replace("%TITLE%", WebUtilityEncode(title))
                .Replace("%DOCS%", "../docs/" + Uri.EscapeDataString(version));
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var asset = request.GetRouteData()?.Values["assetPath"] as string;
            // Any asset path other than index or index.html gets a 404 in this stub, whereas
            // Swashbuckle answers such paths with its bundled swagger-ui files.
            if (!string.Equals(asset, "index", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(asset, "index.html", StringComparison.OrdinalIgnoreCase))
            {
                return Task.FromResult(request.CreateErrorResponse(HttpStatusCode.NotFound, "Not found: " + asset));
            }
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                RequestMessage = request,
                Content = new StringContent(_html, Encoding.UTF8, "text/html")
            });
        }

        private static string WebUtilityEncode(string s) => WebUtility.HtmlEncode(s ?? "");

        private const string Page = @"<!DOCTYPE html>
<html>
<head><meta charset=""utf-8""><title>%TITLE%</title>
<style>body{font-family:sans-serif}td,th{padding:2px 8px;text-align:left}</style></head>
<body>
<h1>%TITLE%</h1>
<p><a href=""%DOCS%"">Swagger 2.0 document</a></p>
<table><thead><tr><th>Method</th><th>Path</th><th>Summary</th></tr></thead><tbody id=""ops""></tbody></table>
<script>
fetch('%DOCS%').then(function (r) { return r.json(); }).then(function (doc) {
  var body = document.getElementById('ops');
  Object.keys(doc.paths).forEach(function (path) {
    Object.keys(doc.paths[path]).forEach(function (method) {
      var row = body.insertRow();
      [method.toUpperCase(), doc.basePath.replace(/\/$/, '') + path, doc.paths[path][method].summary || '']
        .forEach(function (text) { row.insertCell().textContent = text; });
    });
  });
}).catch(function (e) { document.body.appendChild(document.createTextNode('Could not load the document: ' + e)); });
</script>
</body>
</html>
";
    }
}
