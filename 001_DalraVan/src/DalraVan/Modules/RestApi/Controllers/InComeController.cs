/*
 * Exposes REST routes for income records on top of the generic CrudApiController. Listing and
 * showing need only a valid token, while create, update and delete also need the "Accounting"
 * permission. Saving goes through BuildData, which checks the name and then lets AutoData copy the
 * model's columns from the request body.
 */
using DalraVan.Modules.Accounting.Model;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>
    /// مدیریت مدرک دریافت درآمد — نمونه CRUD خودکار.
    /// مخصوص کاربر توکن دار
    /// </summary>
    [RoutePrefix("api/v1/accounting/incomes")]
    [ApiAuthorize]
    public class InComeController : CrudApiController<InComeModel>
    {
        /// <summary>
        /// Text from the search or q query parameter is matched with LIKE against these two
        /// columns, joined by OR.
        /// </summary>
        protected override string[] SearchColumns => new[] { "name", "description" };

        /// <summary>
        /// With false, list, show, update and delete reach every user's income rows, not only the
        /// caller's.
        /// </summary>
        protected override bool ScopeToUser => false;

        // ───────────── route های استاندارد (نامگذاری Laravel) ─────────────

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        [HttpPost, Route("")]
        [ApiPermission("Accounting")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}")]
        [ApiPermission("Accounting")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}")]
        [ApiPermission("Accounting")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        // ───────────── قوانین ذخیره ─────────────

        protected override object BuildData(JObject input, Validator validator, InComeModel existing)
        {
            // On update, a missing name falls back to the stored one, so a partial body still
            // passes. On create, existing is null, so the body must carry a non-empty name.
            validator.RequireString("name", (string)input["name"] ?? existing?.name, "عنوان");

            // The extra map is applied after the body's fields, so user_id is always set to the
            // token user's id, on update as well.
            return AutoData(input, existing, new Dictionary<string, object>
            {
                ["user_id"] = ApiAuth.UserId(Request),
            });
        }
    }
}
