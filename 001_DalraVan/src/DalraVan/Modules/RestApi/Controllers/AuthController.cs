using System.Net;
using System.Web.Http;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;
using SqlKata.Execution;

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
            // The password is compared here, not in SQL, so its case counts as stored.
            var username = CoreHelper.convertToEnglishNumbers((string)body?["username"] ?? "");
            var user = new UserModel().disableCacheConnection().Query().Where("username", username).FirstOrDefault<UserModel>();
            if (user == null || user.password != (string)body?["password"])
                return ApiError("نام کاربری یا رمز عبور اشتباه است", HttpStatusCode.Unauthorized);
            user.password = null;
            return ApiOk(new { token = ApiTokenModel.Issue(user.id, (string)body["device"]), user }, "با موفقیت وارد شدید");
        }

        [HttpPost]
        [Route("logout")]
        [ApiAuthorize]
        public IHttpActionResult Logout()
        {
            ApiTokenModel.Revoke(ApiAuth.Token(Request));
            return ApiOk(null, "با موفقیت خارج شدید");
        }
    }
}
