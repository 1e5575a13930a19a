// Stand-in for the unserved Owin library and Web API's Owin glue (UseWebApi): only the members DalraVan calls.
using System.Web.Http;
using Microsoft.Owin.Cors;

namespace Owin
{
    /// <summary>
    /// What a startup class sets up for WebApp.Start: the CORS policy and the Web API configuration.
    /// </summary>
    public interface IAppBuilder
    {
    }

    internal class AppBuilder : IAppBuilder
    {
        public CorsOptions Cors;
        public HttpConfiguration WebApi;
    }

    public static class AppBuilderExtensions
    {
        /// <summary>Requests with an Origin get the policy's CORS headers; preflights are answered before Web API.</summary>
        public static IAppBuilder UseCors(this IAppBuilder app, CorsOptions options)
        {
            ((AppBuilder)app).Cors = options;
            return app;
        }

        /// <summary>Every request is handed to a Web API HttpServer built on this configuration.</summary>
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            ((AppBuilder)app).WebApi = configuration;
            return app;
        }
    }
}
