/*
 * Keeps the authenticated API user and token in each request's Properties dictionary, where
 * filters and controllers read them. SetUser also pushes the user id into the global Auth, so code
 * using it sees the API caller. ClearRequestUser resets that value, and the token handler calls it
 * at the start of every request.
 */
using DalraVan.Modules.Login.Model;
using System.Net.Http;

namespace DalraVan.Modules.RestApi.Auth
{
    /// <summary>
    /// ذخیره‌سازی کاربر احراز‌شده در Request.Properties (برای استفاده در کنترلرها).
    /// </summary>
    public static class ApiAuth
    {
        public const string UserKey = "api.auth.user";
        public const string TokenKey = "api.auth.token";

        public static void SetUser(HttpRequestMessage request, UserModel user, string token)
        {
            // Both entries are written even when user is null, which leaves the request
            // unauthenticated.
            request.Properties[UserKey] = user;
            request.Properties[TokenKey] = token;
            // تنظیم درخواست فعال برای Auth سراسری پروژه
            if (user != null)
                global::Modules.Login.Auth.setApiUserId(user.id);
        }

        public static void ClearRequestUser()
        {
            global::Modules.Login.Auth.setApiUserId(null);
        }

        public static UserModel User(HttpRequestMessage request)
        {
            if (request != null && request.Properties.TryGetValue(UserKey, out var v))
                return v as UserModel;
            return null;
        }

        /// <summary>
        /// Unauthenticated requests give 0.
        /// </summary>
        public static int UserId(HttpRequestMessage request) => User(request)?.id ?? 0;

        public static string Token(HttpRequestMessage request)
        {
            if (request != null && request.Properties.TryGetValue(TokenKey, out var v))
                return v as string;
            return null;
        }

        public static bool IsAuthenticated(HttpRequestMessage request) => User(request) != null;
    }

    /// <summary>
    /// فیلتر نیازمند به احراز هویت. اگر کاربر وارد نشده باشد 401 بازگردانده می‌شود.
    /// </summary>
    public class ApiAuthorizeAttribute : System.Web.Http.Filters.AuthorizationFilterAttribute
    {
        public override void OnAuthorization(System.Web.Http.Controllers.HttpActionContext actionContext)
        {
            // Setting Response stops the pipeline, so the action never runs and the client gets a
            // 401 with an error body.
            if (!ApiAuth.IsAuthenticated(actionContext.Request))
            {
                actionContext.Response = actionContext.Request.CreateResponse(
                    System.Net.HttpStatusCode.Unauthorized,
                    Core.ApiResponse.Error("برای دسترسی به این بخش باید وارد شوید", 401));
            }
        }
    }
}
