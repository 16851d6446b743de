// Stand-in for the Swashbuckle.Core package (the swagger/docs/{apiVersion} endpoint), written here
// because no package registry reachable from this project serves Swashbuckle. Builds a Swagger 2.0
// document from Web API's own ApiExplorer at request time (the explorer is only complete once the
// configuration is initialized, after attribute routes are mapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Description;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Swashbuckle.Application
{
    internal sealed class SwaggerDocsHandler : HttpMessageHandler
    {
        private readonly HttpConfiguration _httpConfig;
        private readonly SwaggerDocsConfig _docsConfig;
        private readonly Lazy<XmlComments> _xmlComments;

        public SwaggerDocsHandler(HttpConfiguration httpConfig, SwaggerDocsConfig docsConfig)
        {
            _httpConfig = httpConfig;
            _docsConfig = docsConfig;
            _xmlComments = new Lazy<XmlComments>(() => new XmlComments(docsConfig.XmlCommentsPaths));
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var version = request.GetRouteData()?.Values["apiVersion"] as string;
            if (!string.Equals(version, _docsConfig.Version, StringComparison.OrdinalIgnoreCase))
            {
                return Task.FromResult(request.CreateErrorResponse(HttpStatusCode.NotFound,
                    $"No Swagger document for API version '{version}'."));
            }
            var json = BuildDocument(request).ToString(Formatting.Indented);
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                RequestMessage = request,
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            });
        }

        private JObject BuildDocument(HttpRequestMessage request)
        {
            _httpConfig.EnsureInitialized();
            var contractResolver = _httpConfig.Formatters.JsonFormatter?.SerializerSettings?.ContractResolver
                                   ?? new DefaultContractResolver();
            var schemas = new SchemaRegistry(contractResolver);
            var paths = new JObject();
            var operationIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            var descriptions = _httpConfig.Services.GetApiExplorer().ApiDescriptions
                .OrderBy(d => PathOf(d), StringComparer.OrdinalIgnoreCase);
            foreach (var description in descriptions)
            {
                var path = PathOf(description);
                var method = description.HttpMethod.Method.ToLowerInvariant();
                if (!(paths[path] is JObject pathItem))
                    paths[path] = pathItem = new JObject();
                // Swashbuckle itself throws for two operations with the same path and method
                // unless conflicting actions are resolved in its configuration. This stub instead
                // keeps the first one met and drops the rest silently.
                if (pathItem[method] != null)
                    continue; // the same path and method reached through two routes
                pathItem[method] = Operation(description, schemas, operationIds);
            }

            var mediaTypes = new JArray(_httpConfig.Formatters
                .SelectMany(f => f.SupportedMediaTypes).Select(m => m.MediaType).Distinct());
            var document = new JObject
            {
                ["swagger"] = "2.0",
                ["info"] = new JObject { ["version"] = _docsConfig.Version, ["title"] = _docsConfig.Title },
                ["host"] = request.RequestUri.Authority,
                ["basePath"] = request.GetRequestContext()?.VirtualPathRoot ?? "/",
                ["schemes"] = new JArray(request.RequestUri.Scheme),
                ["consumes"] = mediaTypes,
                ["produces"] = mediaTypes,
                ["paths"] = paths,
            };
            if (schemas.Definitions.Count > 0)
                document["definitions"] = schemas.Definitions;
            return document;
        }

        /// <summary>"/" + the relative path without its query string, "{id:int}" written "{id}".</summary>
        private static string PathOf(ApiDescription description)
        {
            var relative = description.RelativePath ?? "";
            var q = relative.IndexOf('?');
            if (q >= 0) relative = relative.Substring(0, q);
            relative = Regex.Replace(relative, @"\{\*?([^}:?]+)[^}]*\}", "{$1}");
            return "/" + relative;
        }

        private JObject Operation(ApiDescription description, SchemaRegistry schemas, HashSet<string> operationIds)
        {
            var controller = description.ActionDescriptor.ControllerDescriptor.ControllerName;
            var action = description.ActionDescriptor.ActionName;
            var methodInfo = (description.ActionDescriptor as ReflectedHttpActionDescriptor)?.MethodInfo;
            var member = _xmlComments.Value.Method(methodInfo);

            var operationId = controller + "_" + action;
            for (var i = 2; !operationIds.Add(operationId); i++)
                operationId = controller + "_" + action + i;

            var operation = new JObject
            {
                ["tags"] = new JArray(controller),
                ["operationId"] = operationId,
            };
            var summary = XmlComments.Text(member?.Element("summary")) ?? description.Documentation;
            if (summary != null) operation["summary"] = summary;

            var parameters = new JArray();
            var pathTemplate = PathOf(description);
            foreach (var p in description.ParameterDescriptions)
            {
                var type = p.ParameterDescriptor?.ParameterType ?? typeof(string);
                var doc = XmlComments.Text(member?.Elements("param")
                              .FirstOrDefault(e => (string)e.Attribute("name") == p.Name)) ?? p.Documentation;
                var inPath = pathTemplate.IndexOf("{" + p.Name + "}", StringComparison.OrdinalIgnoreCase) >= 0;

                if (p.Source == ApiParameterSource.FromBody || (!inPath && p.Source == ApiParameterSource.Unknown && !SchemaRegistry.IsSimple(type)))
                {
                    parameters.Add(Parameter(p.Name, "body", true, doc, new JObject { ["schema"] = schemas.For(type) }));
                }
                else if (!inPath && !SchemaRegistry.IsSimple(type) && SchemaRegistry.ItemType(type) == null)
                {
                    // a complex type bound from the query string: one parameter per settable property
                    foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                 .Where(x => x.CanWrite && x.GetIndexParameters().Length == 0))
                    {
                        parameters.Add(Parameter(prop.Name, "query", false, null, schemas.Simple(prop.PropertyType)));
                    }
                }
                else
                {
                    var required = inPath || !(p.ParameterDescriptor?.IsOptional ?? true);
                    var typeInfo = schemas.Simple(type);
                    if (typeInfo["type"]?.ToString() == "array") typeInfo["collectionFormat"] = "multi";
                    parameters.Add(Parameter(p.Name, inPath ? "path" : "query", required, doc, typeInfo));
                }
            }
            if (parameters.Count > 0) operation["parameters"] = parameters;

            var response = new JObject { ["description"] = "OK" };
            var responseType = description.ResponseDescription?.ResponseType ?? description.ResponseDescription?.DeclaredType;
            if (responseType != null && responseType != typeof(void)
                && !typeof(IHttpActionResult).IsAssignableFrom(responseType)
                && !typeof(HttpResponseMessage).IsAssignableFrom(responseType))
            {
                response["schema"] = schemas.For(responseType);
            }
            // Every operation gets a single 200 response here. Swashbuckle describes actions
            // without a return type with a 204 No Content response instead.
            operation["responses"] = new JObject { ["200"] = response };
            return operation;
        }

        private static JObject Parameter(string name, string location, bool required, string description, JObject rest)
        {
            var parameter = new JObject { ["name"] = name, ["in"] = location, ["required"] = required };
            if (description != null) parameter["description"] = description;
            foreach (var property in rest.Properties())
                parameter[property.Name] = property.Value;
            return parameter;
        }
    }

    /// <summary>JSON schemas of CLR types; complex types go to "definitions" and are referenced.</summary>
    internal sealed class SchemaRegistry
    {
        private readonly IContractResolver _contracts;
        private readonly Dictionary<Type, string> _names = new Dictionary<Type, string>();

        public SchemaRegistry(IContractResolver contracts)
        {
            _contracts = contracts;
        }

        public JObject Definitions { get; } = new JObject();

        public static bool IsSimple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                   || type == typeof(Guid) || type == typeof(DateTime) || type == typeof(DateTimeOffset)
                   || type == typeof(TimeSpan) || type == typeof(Uri) || type == typeof(byte[]);
        }

        /// <summary>The element type of an array or IEnumerable&lt;T&gt; (not string), else null.</summary>
        public static Type ItemType(Type type)
        {
            if (type == typeof(string) || type == typeof(byte[])) return null;
            if (type.IsArray) return type.GetElementType();
            var enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable?.GetGenericArguments()[0]
                   ?? (typeof(IEnumerable).IsAssignableFrom(type) ? typeof(object) : null);
        }

        /// <summary>A schema without references, for path and query parameters.</summary>
        public JObject Simple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            var item = ItemType(type);
            if (item != null) return new JObject { ["type"] = "array", ["items"] = Simple(item) };
            return Primitive(type) ?? new JObject { ["type"] = "string" };
        }

        public JObject For(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            var primitive = Primitive(type);
            if (primitive != null) return primitive;
            if (type == typeof(object)) return new JObject { ["type"] = "object" };

            var contract = _contracts.ResolveContract(type);
            switch (contract)
            {
                case JsonDictionaryContract dictionary:
                    return new JObject
                    {
                        ["type"] = "object",
                        ["additionalProperties"] = For(dictionary.DictionaryValueType ?? typeof(object))
                    };
                case JsonArrayContract array:
                    return new JObject { ["type"] = "array", ["items"] = For(array.CollectionItemType ?? typeof(object)) };
                case JsonObjectContract obj:
                    return Reference(type, obj);
                case JsonStringContract _:
                    return new JObject { ["type"] = "string" };
                default:
                    return new JObject { ["type"] = "object" };
            }
        }

        private JObject Reference(Type type, JsonObjectContract contract)
        {
            if (!_names.TryGetValue(type, out var name))
            {
                name = FriendlyName(type);
                if (_names.ContainsValue(name)) name = type.FullName ?? name;
                _names[type] = name;
                Definitions[name] = new JObject(); // placeholder first: types may refer to themselves

                var properties = new JObject();
                foreach (var property in contract.Properties.Where(p => !p.Ignored && p.Readable))
                    properties[property.PropertyName] = For(property.PropertyType);
                var required = contract.Properties
                    .Where(p => !p.Ignored && (p.Required == Required.Always || p.Required == Required.AllowNull))
                    .Select(p => p.PropertyName).ToList();

                var schema = new JObject { ["type"] = "object", ["properties"] = properties };
                if (required.Count > 0) schema["required"] = new JArray(required);
                Definitions[name] = schema;
            }
            return new JObject { ["$ref"] = "#/definitions/" + name };
        }

        private static string FriendlyName(Type type)
        {
            if (!type.IsGenericType) return type.Name;
            var name = type.Name.Substring(0, type.Name.IndexOf('`'));
            return name + "[" + string.Join(",", type.GetGenericArguments().Select(FriendlyName)) + "]";
        }

        private static JObject Primitive(Type type)
        {
            // Enums become string schemas listing their names here. Swashbuckle by default
            // describes them as integers unless it is configured to describe all enums as strings.
            if (type.IsEnum)
                return new JObject { ["type"] = "string", ["enum"] = new JArray(Enum.GetNames(type)) };
            string t, format = null;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: t = "boolean"; break;
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16:
                case TypeCode.Int32: case TypeCode.UInt32: t = "integer"; format = "int32"; break;
                case TypeCode.Int64: case TypeCode.UInt64: t = "integer"; format = "int64"; break;
                case TypeCode.Single: t = "number"; format = "float"; break;
                case TypeCode.Double: case TypeCode.Decimal: t = "number"; format = "double"; break;
                case TypeCode.DateTime: t = "string"; format = "date-time"; break;
                case TypeCode.String: case TypeCode.Char: t = "string"; break;
                default:
                    if (type == typeof(Guid)) { t = "string"; format = "uuid"; }
                    else if (type == typeof(DateTimeOffset)) { t = "string"; format = "date-time"; }
                    else if (type == typeof(TimeSpan) || type == typeof(Uri)) t = "string";
                    else if (type == typeof(byte[])) { t = "string"; format = "byte"; }
                    else return null;
                    break;
            }
            var schema = new JObject { ["type"] = t };
            if (format != null) schema["format"] = format;
            return schema;
        }
    }
}
