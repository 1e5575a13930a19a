/*
 * Runs before each Web API request to turn a token header into an authenticated user. The global
 * API user is cleared first, so an earlier request's user never carries over. A missing or unknown
 * token, or a token whose user no longer exists, leaves the request anonymous. The request is
 * passed on either way, and the authorization filters decide.
 */
using DalraVan.Modules.Login.Model;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DalraVan.Modules.RestApi.Auth
{
    public class TokenAuthMessageHandler : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            ApiAuth.ClearRequestUser();
            string token = ExtractToken(request);
            if (!string.IsNullOrWhiteSpace(token))
            {
                var tokenModel = ApiTokenModel.FindByToken(token);
                if (tokenModel != null)
                {
                    var user = tokenModel.user;
                    if (user != null)
                    {
                        ApiAuth.SetUser(request, user, token);
                        tokenModel.TouchLastUsed();
                    }
                }
            }
            return base.SendAsync(request, cancellationToken);
        }

        private static string ExtractToken(HttpRequestMessage request)
        {
            // Authorization: Bearer <token>
            if (request.Headers.Authorization != null
                && request.Headers.Authorization.Scheme.Equals("Bearer", StringComparison.OrdinalIgnoreCase))
            {
                return request.Headers.Authorization.Parameter;
            }
            // X-Auth-Token header
            if (request.Headers.TryGetValues("X-Auth-Token", out var values))
                return values.FirstOrDefault();
            return null;
        }
    }
}
