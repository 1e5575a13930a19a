// Stand-in for the unserved Microsoft.Owin.Cors library: only the members DalraVan calls.
using System.Net;

namespace Microsoft.Owin.Cors
{
    public class CorsOptions
    {
        /// <summary>Any origin, method and header, credentials included.</summary>
        public static CorsOptions AllowAll { get; } = new CorsOptions();

        private CorsOptions()
        {
        }

        /// <summary>
        /// Adds the CORS headers to a request that carries an Origin; returns true for a preflight
        /// (OPTIONS with Access-Control-Request-Method), which is then fully answered.
        /// </summary>
        internal bool Apply(HttpListenerRequest request, HttpListenerResponse response)
        {
            var origin = request.Headers["Origin"];
            if (string.IsNullOrEmpty(origin))
                return false;

            // With credentials allowed the origin is echoed, as "*" is refused by browsers then.
            response.AppendHeader("Access-Control-Allow-Origin", origin);
            response.AppendHeader("Access-Control-Allow-Credentials", "true");

            var method = request.Headers["Access-Control-Request-Method"];
            if (request.HttpMethod != "OPTIONS" || string.IsNullOrEmpty(method))
                return false;

            response.AppendHeader("Access-Control-Allow-Methods", method);
            var headers = request.Headers["Access-Control-Request-Headers"];
            if (!string.IsNullOrEmpty(headers))
                response.AppendHeader("Access-Control-Allow-Headers", headers);
            return true;
        }
    }
}
