/*
 * Checks whether the request's user holds a named permission and exposes that check as a filter.
 * Role 0 passes every check. Any other role needs a user permission row with its role_id and the
 * key.
 */
using DalraVan.Modules.Permission.Model;
using SqlKata.Execution;
using System.Net;
using System.Net.Http;
using Core = DalraVan.Modules.RestApi.Core;

namespace DalraVan.Modules.RestApi.Auth
{
    public static class ApiPermission
    {
        public static bool Has(HttpRequestMessage request, string key)
        {
            var user = ApiAuth.User(request);
            if (user == null) return false;
            if (user.role_id == 0) return true; // ادمین دسترسی کامل دارد
            // Any count above zero grants access, so duplicate permission rows make no difference.
            int c = new UserPermissionModel().disableCacheConnection().Query()
                        .Where("role_id", user.role_id)
                        .Where("permission", key)
                        .Count<int>();
            return c > 0;
        }
    }

    public class ApiPermissionAttribute : System.Web.Http.Filters.AuthorizationFilterAttribute
    {
        private readonly string _key;
        public ApiPermissionAttribute(string key) { _key = key; }

        public override void OnAuthorization(System.Web.Http.Controllers.HttpActionContext actionContext)
        {
            // Authentication is checked first, so a missing login gives 401 and only a logged-in
            // user without the permission gets 403. The return keeps the permission check from
            // overwriting the 401 response.
            if (!ApiAuth.IsAuthenticated(actionContext.Request))
            {
                actionContext.Response = actionContext.Request.CreateResponse(
                    HttpStatusCode.Unauthorized,
                    Core.ApiResponse.Error("برای دسترسی به این بخش باید وارد شوید", 401));
                return;
            }
            if (!ApiPermission.Has(actionContext.Request, _key))
            {
                actionContext.Response = actionContext.Request.CreateResponse(
                    HttpStatusCode.Forbidden,
                    Core.ApiResponse.Error("شما دسترسی به این بخش را ندارید", 403));
            }
        }
    }
}
