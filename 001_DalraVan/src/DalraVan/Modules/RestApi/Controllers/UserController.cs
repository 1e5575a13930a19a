/*
 * Exposes user CRUD under api/v1/users on top of CrudApiController, which calls BuildData to turn
 * a JSON body into column values. Every route needs a logged-in user. Create, update and delete
 * also need the "User" permission.
 */
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.Permission.Model;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using SqlKata.Execution;
using System.Collections.Generic;
using System.Web.Http;

namespace DalraVan.Modules.RestApi.Controllers
{
    [RoutePrefix("api/v1/users")]
    [ApiAuthorize]
    public class UserController : CrudApiController<UserModel>
    {
        protected override string[] SearchColumns => new[] { "full_name", "mobile", "username" };

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        // لیست نقش‌های کاربر
        [HttpGet, Route("roles")]
        public IHttpActionResult Roles()
        {
            var roles = new UserRoleModel().disableCacheConnection().Query().Get<UserRoleModel>();
            return ApiOk(roles);
        }

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        [HttpPost, Route("")]
        [ApiPermission("User")]
        public IHttpActionResult Store([FromBody] Newtonsoft.Json.Linq.JObject body)
            => CreateResult(body);

        [HttpPut, Route("{id:int}")]
        [ApiPermission("User")]
        public IHttpActionResult Update(int id, [FromBody] Newtonsoft.Json.Linq.JObject body)
            => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}")]
        [ApiPermission("User")]
        public IHttpActionResult Destroy(int id)
        {
            // ادمین (id=1) قابل حذف نیست
            if (id == 1)
                return ApiError("کاربر ادمین قابل حذف نیست");
            return DeleteResult(id);
        }

        /// <summary>
        /// existing is null on create. Each field falls back from the body to the stored user and
        /// then to a default. For example, an update body with only full_name keeps the stored
        /// mobile, role and hint and leaves the password untouched.
        /// </summary>
        protected override object BuildData(Newtonsoft.Json.Linq.JObject input, Validator validator, UserModel existing)
        {
            bool isNew = existing == null;
            string fullName = (string)input["full_name"] ?? existing?.full_name ?? "";
            string mobile = (string)input["mobile"] ?? existing?.mobile ?? "";
            // Digits are converted to English before validation and storage, and the same value
            // becomes the username.
            string mobileEn = Modules.Core.Classes.CoreHelper.convertToEnglishNumbers(mobile);
            string password = (string)input["password"];
            // A missing or null role_id keeps the stored role, or 0 for a new user, which passes
            // every permission check.
            int roleId = ((int?)input["role_id"]).HasValue ? ((int?)input["role_id"]).Value : (existing?.role_id ?? 0);

            validator.RequireString("full_name", fullName, "نام و نام خانوادگی");
            // A new user always needs a valid mobile. On update, the mobile is checked only when a
            // value exists, so a user with no stored mobile can be updated without one.
            if (isNew || !string.IsNullOrEmpty(mobileEn))
            {
                if (!Modules.Core.Classes.Validation.isValidPhone(mobileEn))
                    validator.Add("mobile", "شماره همراه صحیح نمی‌باشد");
            }
            // نقش ادمین همیشه full access است و role_id=0 نقش خاصی ندارد
            int existingId = existing?.id ?? 0;

            // Only user id 1 is guarded here; any non-zero role for it is rejected.
            if (existingId == 1 && roleId != 0)
                validator.Add("role_id", "نمی‌توانید برای ادمین نقش تعیین کنید");

            if (isNew && string.IsNullOrEmpty(password))
                validator.Add("password", "رمز عبور الزامی است");

            var data = new Dictionary<string, object>
            {
                ["full_name"] = fullName,
                ["mobile"] = mobileEn,
                ["username"] = mobileEn,           // احراز هویت موبایلی
                ["role_id"] = roleId,
                ["password_hint"] = (string)input["password_hint"] ?? existing?.password_hint,
            };
            // رمز فقط در صورت ارسال آپدیت می‌شود (برای جلوگیری از بازنشانی ناخواسته)
            if (isNew || !string.IsNullOrEmpty(password))
                data["password"] = password;
            return data;
        }
    }
}
