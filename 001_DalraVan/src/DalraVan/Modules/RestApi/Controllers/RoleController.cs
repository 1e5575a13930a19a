/*
 * Exposes user roles under api/v1/roles. Listing and showing need only an authorized caller, while
 * create, update and delete also need the User permission. A role's permissions are stored as
 * separate rows, each holding one form name. Show reads them back as a plain string list. Store
 * and Update replace them after the base class has written the role. Destroy removes them and
 * moves the role's users to role_id 0 before the role row itself is deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.Permission.Model;
using Newtonsoft.Json.Linq;
using SqlKata.Execution;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>
    /// نقش‌های کاربران + مجوز هر نقش (REST/v1) — مقدار مجوز همان نام فرم است (مثل Team)
    /// </summary>
    [RoutePrefix("api/v1/roles")]
    [ApiAuthorize]
    public class RoleController : CrudApiController<UserRoleModel>
    {
        protected override string[] SearchColumns => new[] { "name" };
        protected override bool OrderDesc => false;

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id)
        {
            var role = FindScoped(id);
            if (role == null) return ApiNotFound();
            // Only the permission strings are returned, e.g. ["Team", "User"], not the permission
            // rows.
            var permissions = role.permissions().Select(p => p.permission).ToList();
            return ApiOk(new { role, permissions });
        }

        // ایجاد/ویرایش: permissions = آرایهٔ نام فرم‌ها
        [HttpPost, Route(""), ApiPermission("User")]
        public IHttpActionResult Store([FromBody] JObject body)
        {
            var result = CreateResult(body);
            // Role id 0 tells SyncPermissions to find the role just created by its name, since no
            // id is available here.
            SyncPermissions(0, body);
            return result;
        }

        [HttpPut, Route("{id:int}"), ApiPermission("User")]
        public IHttpActionResult Update(int id, [FromBody] JObject body)
        {
            var result = UpdateResult(id, body);
            SyncPermissions(id, body);
            return result;
        }

        [HttpDelete, Route("{id:int}"), ApiPermission("User")]
        public IHttpActionResult Destroy(int id)
        {
            var role = FindScoped(id);
            if (role == null) return ApiNotFound();

            // حذف مجوزهای نقش + برگرداندن کاربران این نقش روی مسئول
            new UserPermissionModel().disableCacheConnection().Query()
                .Where("role_id", id).Delete();
            // Users of the removed role are moved to role_id 0 rather than deleted, so no user row
            // is left pointing at the removed id.
            new UserModel().disableCacheConnection().Query()
                .Where("role_id", id).Update(new { role_id = 0 });

            return DeleteResult(id);
        }

        protected override object BuildData(JObject input, Validator validator, UserRoleModel existing)
        {
            // On update a missing name falls back to the stored one, so a PUT that sends only
            // permissions keeps the name and still passes RequireString.
            var name = (string)input["name"] ?? existing?.name;
            validator.RequireString("name", name, "نام نقش");
            return new { name };
        }

        private void SyncPermissions(int roleId, JObject body)
        {
            // A body without a permissions array leaves the stored permissions untouched, while an
            // empty array clears them all.
            if (!(body?["permissions"] is JArray permissions)) return;

            if (roleId == 0)
            {
                // بعد از Create: id نقش تازه
                var newName = (string)body["name"];
                // If several roles share the name, the one with the highest id is taken as the one
                // just created.
                var newRole = new UserRoleModel().disableCacheConnection().Query()
                    .Where("name", newName).OrderByDesc("id").FirstOrDefault<UserRoleModel>();
                if (newRole == null) return;
                roleId = newRole.id;
            }

            // Existing rows are deleted first, so the array replaces the role's permissions rather
            // than merging with them.
            new UserPermissionModel().disableCacheConnection().Query().Where("role_id", roleId).Delete();
            var seen = new HashSet<string>();
            foreach (var p in permissions)
            {
                var value = p.ToString().Trim();
                // Values are trimmed, and blanks and duplicates are skipped: ["Team", " Team ",
                // ""] stores a single Team row.
                if (string.IsNullOrEmpty(value) || !seen.Add(value)) continue;
                new UserPermissionModel().disableCacheConnection().Insert(new { role_id = roleId, permission = value });
            }
        }
    }
}
