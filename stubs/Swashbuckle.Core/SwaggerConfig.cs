// Stand-in for the unserved Swashbuckle.Core library: only the members DalraVan calls.
using System;
using System.Collections.Generic;
using System.Web.Http;
using Newtonsoft.Json.Linq;

namespace Swashbuckle.Application
{
    public static class HttpConfigurationExtensions
    {
        /// <summary>Serves the swagger 2.0 document of the configuration's ApiExplorer at swagger/docs/{apiVersion}.</summary>
        public static SwaggerEnabledConfiguration EnableSwagger(this HttpConfiguration config, Action<SwaggerDocsConfig> configure)
        {
            var docs = new SwaggerDocsConfig();
            configure(docs);
            config.Routes.MapHttpRoute("swagger_docs", "swagger/docs/{apiVersion}", null, null, new SwaggerDocsHandler(docs));
            return new SwaggerEnabledConfiguration(config, docs);
        }
    }

    public class SwaggerEnabledConfiguration
    {
        private readonly HttpConfiguration _config;
        private readonly SwaggerDocsConfig _docs;

        internal SwaggerEnabledConfiguration(HttpConfiguration config, SwaggerDocsConfig docs)
        {
            _config = config;
            _docs = docs;
        }

        /// <summary>Serves a plain HTML page listing the document's operations at swagger.</summary>
        public void EnableSwaggerUi(Action<SwaggerUiConfig> configure)
        {
            var ui = new SwaggerUiConfig();
            configure(ui);
            _config.Routes.MapHttpRoute("swagger_ui", "swagger", null, null, new SwaggerUiHandler(_docs, ui));
        }
    }

    public class SwaggerDocsConfig
    {
        internal string Version;
        internal string Title;
        internal readonly List<ApiKeySchemeBuilder> ApiKeys = new List<ApiKeySchemeBuilder>();

        public void SingleApiVersion(string version, string title)
        {
            Version = version;
            Title = title;
        }

        /// <summary>Enum parameters are described by their names instead of numbers (DalraVan keeps their casing).</summary>
        public void DescribeAllEnumsAsStrings(bool camelCase = false)
        {
        }

        /// <summary>An apiKey security definition under this name.</summary>
        public ApiKeySchemeBuilder ApiKey(string name)
        {
            var scheme = new ApiKeySchemeBuilder(name);
            ApiKeys.Add(scheme);
            return scheme;
        }
    }

    public class ApiKeySchemeBuilder
    {
        internal readonly string Key;
        private string _description;
        private string _name;
        private string _in;

        internal ApiKeySchemeBuilder(string key)
        {
            Key = key;
        }

        public ApiKeySchemeBuilder Description(string description)
        {
            _description = description;
            return this;
        }

        /// <summary>The header or query parameter that carries the key.</summary>
        public ApiKeySchemeBuilder Name(string name)
        {
            _name = name;
            return this;
        }

        /// <summary>"header" or "query".</summary>
        public ApiKeySchemeBuilder In(string location)
        {
            _in = location;
            return this;
        }

        internal JObject ToJson() => new JObject
        {
            ["type"] = "apiKey",
            ["description"] = _description,
            ["name"] = _name,
            ["in"] = _in
        };
    }

    public class SwaggerUiConfig
    {
        internal string Title;

        public void DocumentTitle(string title)
        {
            Title = title;
        }
    }
}
