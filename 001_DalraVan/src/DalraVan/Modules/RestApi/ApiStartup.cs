using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Web.Http;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using DalraVan.Modules.RestApi.Debug;
using Microsoft.Owin.Cors;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Owin;
using Swashbuckle.Application;

namespace DalraVan.Modules.RestApi
{
    /// <summary>
    /// OWIN path: accessible via Postman / cURL / browser.
    /// Cross-Origin access is enabled for Flutter Desktop (web) and mobile devices; no reset  of the main window.
    /// </summary>
    public class ApiStartup
    {
        public void Configuration(IAppBuilder appBuilder)
        {
            var config = new HttpConfiguration();

            // CORS — so that Flutter Web and Mobile can request from 8063 (REST only applies to this OWIN path and this port)
            appBuilder.UseCors(CorsOptions.AllowAll);

            // Routing: api/resource
            config.MapHttpAttributeRoutes();

            // Basic formatters
            config.Formatters.Remove(config.Formatters.XmlFormatter);
            var json = config.Formatters.JsonFormatter;
            // SafeModelContractResolver decides which members get serialized;
            // ReferenceLoopHandling.Ignore keeps cyclic models from throwing during output.
            json.SerializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new SafeModelContractResolver(),
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                NullValueHandling = NullValueHandling.Include,
                Formatting = Formatting.None
            };
            // So as not to break the structure of enums such as priority, status, etc., they are output as their "name" (serialized string).
            json.SerializerSettings.Converters.Add(new StringEnumConverter());
            // So that a browser opening a URL can read a JSON response (e.g. /api/route)
            // which is sent with Content-Type:"application/json" — previously Chrome would download it.
            config.Formatters.JsonFormatter.SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/html"));

            // Global filters
            config.Filters.Add(new ApiExceptionFilter());

            // Request logging for the debug monitor
            config.MessageHandlers.Add(new Debug.RequestLoggingHandler());

            // Token authentication
            config.MessageHandlers.Add(new TokenAuthMessageHandler());

            // Swagger/OpenAPI — so Postman/browser can easily view and test all endpoints (http://localhost:8063/swagger).
            config.EnableSwagger(c =>
            {
                c.SingleApiVersion("v1", "DalraVan REST API");
                // false keeps enum names in their declared casing, so Swagger matches
                // StringEnumConverter's output.
                c.DescribeAllEnumsAsStrings(false); // Enums are described as strings, consistent with the JSON response.
                // Token authentication via the Authorize button and the Authorization header (for PowerShell/cURL/Swagger).
                c.ApiKey("Authorization")
                    .Description("توکن به صورت: Bearer {token}")
                    .Name("Authorization")
                    .In("header");
            })
            .EnableSwaggerUi(c =>
            {
                c.DocumentTitle("DalraVan API");
            });

            // Route and Swagger configuration errors surface here at startup instead of on the
            // first request.
            config.EnsureInitialized();

            appBuilder.UseWebApi(config);
        }
    }
}
