/*
 * Lets an API client trade a username and password for a token and later revoke that token. Login
 * passes the username through CoreHelper.convertToEnglishNumbers and checks the credentials with
 * Auth.find. On a match, it issues a token bound to the user id and the device. Logout runs only
 * behind ApiAuthorize and revokes the token read from the same request.
 */
using System.Net;
using System.Web.Http;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;

namespace DalraVan.Modules.RestApi.Controllers
{
    // ----------------------------------------------------------------
    // AuthController — ورود و خروج کاربر با توکن.
    // ----------------------------------------------------------------
    // مسیرها:
    //   POST   /api/v1/auth/login     {username (موبایل), password, device} → توکن
    //   POST   /api/v1/auth/logout    ابطال توکن همین درخواست

    [RoutePrefix("api/v1/auth")]
    public class AuthController : BaseApiController
    {
        [HttpPost]
        [Route("login")]
        public IHttpActionResult Login([FromBody] JObject body)
        {
            // A missing username becomes an empty string before conversion, but a missing password
            // reaches Auth.find as null.
            var username = CoreHelper.convertToEnglishNumbers((string)body?["username"] ?? "");
            var user = global::Modules.Login.Auth.find(username, (string)body?["password"]);
            if (user == null)
                return ApiError("نام کاربری یا رمز عبور اشتباه است", HttpStatusCode.Unauthorized);
            // The reply carries both the new token and the user object that Auth.find returned.
            return ApiOk(new { token = ApiTokenModel.Issue(user.id, (string)body["device"]), user }, "با موفقیت وارد شدید");
        }

        [HttpPost]
        [Route("logout")]
        [ApiAuthorize]
        public IHttpActionResult Logout()
        {
            // Only the token this request was authorized with is revoked.
            ApiTokenModel.Revoke(ApiAuth.Token(Request));
            return ApiOk(null, "با موفقیت خارج شدید");
        }
    }
}
