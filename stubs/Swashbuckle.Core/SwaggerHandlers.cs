// Stand-in for the unserved Swashbuckle.Core library: the swagger document and page behind its routes.
using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Description;
using Newtonsoft.Json.Linq;

namespace Swashbuckle.Application
{
    /// <summary>Builds the swagger 2.0 document from the ApiExplorer of the request's configuration.</summary>
    internal static class SwaggerGenerator
    {
        public static JObject Document(HttpRequestMessage request, SwaggerDocsConfig docs)
        {
            var config = request.GetConfiguration();
            var paths = new JObject();
            foreach (var api in config.Services.GetApiExplorer().ApiDescriptions)
            {
                // RelativePath holds the template without inline constraints, plus "?name={name}" for query parameters.
                var path = "/" + api.RelativePath.Split('?')[0];
                var item = (JObject)(paths[path] ?? (paths[path] = new JObject()));
                var method = api.HttpMethod.Method.ToLowerInvariant();
                // A second action on the same path and method is skipped, so only the first is
                // described; Swashbuckle instead throws for such a conflict unless
                // ResolveConflictingActions is configured.
                if (item[method] != null)
                    continue;

                var controller = api.ActionDescriptor.ControllerDescriptor.ControllerName;
                // Every operation gets only a bare 200 response, with no response schema and no
                // definitions section, unlike Swashbuckle, which describes the actions' return
                // types.
                var operation = new JObject
                {
                    ["tags"] = new JArray(controller),
                    ["operationId"] = controller + "_" + api.ActionDescriptor.ActionName,
                    ["consumes"] = new JArray(api.SupportedRequestBodyFormatters.SelectMany(f => f.SupportedMediaTypes).Select(m => m.MediaType).Distinct()),
                    ["produces"] = new JArray(api.SupportedResponseFormatters.SelectMany(f => f.SupportedMediaTypes).Select(m => m.MediaType).Distinct()),
                    ["parameters"] = new JArray(api.ParameterDescriptions.Select(p => Parameter(p, path, docs))),
                    ["responses"] = new JObject { ["200"] = new JObject { ["description"] = "OK" } }
                };
                item[method] = operation;
            }

            var document = new JObject
            {
                ["swagger"] = "2.0",
                ["info"] = new JObject { ["version"] = docs.Version, ["title"] = docs.Title },
                ["host"] = request.RequestUri.Authority,
                ["basePath"] = config.VirtualPathRoot,
                ["schemes"] = new JArray(request.RequestUri.Scheme),
                ["paths"] = paths
            };
            if (docs.ApiKeys.Count > 0)
                document["securityDefinitions"] = new JObject(docs.ApiKeys.Select(k => new JProperty(k.Key, k.ToJson())));
            return document;
        }

        private static JObject Parameter(ApiParameterDescription description, string path, SwaggerDocsConfig docs)
        {
            var type = description.ParameterDescriptor?.ParameterType ?? typeof(string);
            var inPath = path.Contains("{" + description.Name + "}");
            var inBody = !inPath && description.Source == ApiParameterSource.FromBody;
            var parameter = new JObject
            {
                ["name"] = description.Name,
                ["in"] = inPath ? "path" : inBody ? "body" : "query",
                ["required"] = inPath || !(description.ParameterDescriptor?.IsOptional ?? false)
            };
            if (inBody)
                parameter["schema"] = Schema(type, docs);
            else
                parameter.Merge(Schema(type, docs));
            return parameter;
        }

        private static JObject Schema(Type type, SwaggerDocsConfig docs)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            // Enums are always given by their names here, whether or not DescribeAllEnumsAsStrings
            // was called; Swashbuckle lists their numeric values unless it was.
            if (type.IsEnum)
            {
                return new JObject { ["type"] = "string", ["enum"] = new JArray(Enum.GetNames(type)) };
            }

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: return new JObject { ["type"] = "boolean" };
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32: return new JObject { ["type"] = "integer", ["format"] = "int32" };
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64: return new JObject { ["type"] = "integer", ["format"] = "int64" };
                case TypeCode.Single: return new JObject { ["type"] = "number", ["format"] = "float" };
                case TypeCode.Double:
                case TypeCode.Decimal: return new JObject { ["type"] = "number", ["format"] = "double" };
                case TypeCode.DateTime: return new JObject { ["type"] = "string", ["format"] = "date-time" };
                case TypeCode.Char:
                case TypeCode.String: return new JObject { ["type"] = "string" };
            }
            if (type == typeof(Guid))
                return new JObject { ["type"] = "string", ["format"] = "uuid" };

            var element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type) ? type.GetGenericArguments()[0] : null;
            // Any other type becomes a plain object schema, where Swashbuckle describes its
            // properties under definitions and refers to them with $ref.
            return element != null
                ? new JObject { ["type"] = "array", ["items"] = Schema(element, docs) }
                : new JObject { ["type"] = "object" };
        }
    }

    internal class SwaggerDocsHandler : HttpMessageHandler
    {
        private readonly SwaggerDocsConfig _docs;

        public SwaggerDocsHandler(SwaggerDocsConfig docs)
        {
            _docs = docs;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.GetRouteData().Values["apiVersion"] as string != _docs.Version)
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound));
            var json = SwaggerGenerator.Document(request, _docs).ToString();
            return Task.FromResult(new HttpResponseMessage { Content = new StringContent(json, Encoding.UTF8, "application/json") });
        }
    }

    /// <summary>A self-contained HTML page listing the operations of the swagger document.</summary>
    internal class SwaggerUiHandler : HttpMessageHandler
    {
        private readonly SwaggerDocsConfig _docs;
        private readonly SwaggerUiConfig _ui;

        public SwaggerUiHandler(SwaggerDocsConfig docs, SwaggerUiConfig ui)
        {
            _docs = docs;
            _ui = ui;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Swashbuckle maps swagger to a redirect to the interactive swagger-ui at
            // swagger/ui/index; this stub answers swagger itself with a static list that cannot
            // send requests.
            var document = SwaggerGenerator.Document(request, _docs);
            var docsUrl = request.GetConfiguration().VirtualPathRoot.TrimEnd('/') + "/swagger/docs/" + _docs.Version;
            var html = new StringBuilder()
                .Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>").Append(Encode(_ui.Title)).Append("</title>")
                .Append("<style>body{font-family:sans-serif;margin:2em}.op{border:1px solid #ccc;margin:.5em 0;padding:.5em}")
                .Append(".m{display:inline-block;width:5em;font-weight:bold;text-transform:uppercase}td,th{border:1px solid #ddd;padding:2px 6px}table{border-collapse:collapse;margin-top:.3em}</style></head><body>")
                .Append("<h1>").Append(Encode(_ui.Title)).Append("</h1><p>").Append(Encode((string)document["info"]["title"])).Append(' ')
                .Append(Encode(_docs.Version)).Append(" &middot; <a href=\"").Append(Encode(docsUrl)).Append("\">").Append(Encode(docsUrl)).Append("</a></p>");

            foreach (var scheme in (JObject)document["securityDefinitions"] ?? new JObject())
            {
                html.Append("<p>").Append(Encode(scheme.Key)).Append(": ").Append(Encode((string)scheme.Value["type"])).Append(" in ")
                    .Append(Encode((string)scheme.Value["in"])).Append(" &quot;").Append(Encode((string)scheme.Value["name"])).Append("&quot; ")
                    .Append(Encode((string)scheme.Value["description"])).Append("</p>");
            }

            foreach (var path in (JObject)document["paths"])
            {
                foreach (var operation in (JObject)path.Value)
                {
                    html.Append("<div class=\"op\"><span class=\"m\">").Append(Encode(operation.Key)).Append("</span><code>")
                        .Append(Encode(path.Key)).Append("</code> <small>").Append(Encode(string.Join(", ", operation.Value["tags"])))
                        .Append("</small>");
                    var parameters = (JArray)operation.Value["parameters"];
                    if (parameters.Count > 0)
                    {
                        html.Append("<table><tr><th>name</th><th>in</th><th>type</th><th>required</th></tr>");
                        foreach (var parameter in parameters)
                        {
                            html.Append("<tr><td>").Append(Encode((string)parameter["name"])).Append("</td><td>").Append(Encode((string)parameter["in"]))
                                .Append("</td><td>").Append(Encode((string)(parameter["type"] ?? parameter["schema"]["type"]))).Append("</td><td>")
                                .Append((bool)parameter["required"] ? "yes" : "no").Append("</td></tr>");
                        }
                        html.Append("</table>");
                    }
                    html.Append("</div>");
                }
            }
            html.Append("</body></html>");
            return Task.FromResult(new HttpResponseMessage { Content = new StringContent(html.ToString(), Encoding.UTF8, "text/html") });
        }

        private static string Encode(string text) => WebUtility.HtmlEncode(text ?? "");
    }
}
