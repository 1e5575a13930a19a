/*
 * Exposes three REST controllers over a group, category and item hierarchy of notebook records,
 * all built on the generic CrudApiController base and routed under api/v1/notebook. Every action
 * carries ApiAuthorize, and Store, Update and Destroy also carry ApiPermission("NoteBook"). Each
 * controller's BuildData override turns the JSON body into the column values for insert or update,
 * and for some fields falls back to the stored row when the body omits them. Deleting a group or a
 * category first deletes the rows that reference it by group_id or cat_id, then removes the row
 * itself through DeleteResult.
 */
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>گروه‌های یادداشت‌بانک (notebook_group).</summary>
    [RoutePrefix("api/v1/notebook/groups")]
    [ApiAuthorize]
    public class NoteBookGroupController : CrudApiController<global::Modules.NoteBook.Model.NoteBookGroup>
    {
        protected override string[] SearchColumns => new[] { "title" };
        /// <summary>
        /// Enables the base class's ScopeToUser behaviour for groups. NoteBookCatController leaves
        /// it unset and instead restricts categories with a subquery on the caller's groups.
        /// </summary>
        protected override bool ScopeToUser => true;
        protected override bool OrderDesc => false; // مرتب‌سازی بر اساس نام گروه

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        [HttpPost, Route(""), ApiPermission("NoteBook")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("NoteBook")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}"), ApiPermission("NoteBook")]
        public IHttpActionResult Destroy(int id)
        {
            // If FindScoped returns null, the request ends with 404 before any category or item
            // row is deleted.
            var row = FindScoped(id);
            if (row == null) return ApiNotFound("موردی یافت نشد");

            // دسته‌ها و یادداشت‌های این گروه نیز حذف می‌شوند
            new global::Modules.NoteBook.Model.NoteBookCat().disableCacheConnection().Query().Where("group_id", id).Delete();
            // Items are deleted by their own group_id column, not through the categories deleted
            // above. Both child deletes run before DeleteResult removes the group row itself.
            new global::Modules.NoteBook.Model.NoteBookItem().disableCacheConnection().Query().Where("group_id", id).Delete();

            return DeleteResult(id);
        }

        protected override object BuildData(JObject input, Validator validator, global::Modules.NoteBook.Model.NoteBookGroup existing)
        {
            // A missing title becomes an empty string so that RequireString reports it. Unlike
            // dic, title does not fall back to the stored value, so an update must resend it.
            var title = (string)input["title"] ?? "";
            // When the body omits dic, an update keeps the stored value and a create stores null.
            var dic = (string)input["dic"] ?? existing?.dic;

            validator.RequireString("title", title, "عنوان");

            return new
            {
                title = title,
                dic = dic,
                user_id = ApiAuth.UserId(Request)
            };
        }
    }

    /// <summary>دسته‌های یادداشت‌بانک (notebook_cat).</summary>
    [RoutePrefix("api/v1/notebook/cats")]
    [ApiAuthorize]
    public class NoteBookCatController : CrudApiController<global::Modules.NoteBook.Model.NoteBookCat>
    {
        protected override string[] SearchColumns => new[] { "title" };
        protected override bool OrderDesc => false; // مرتب‌سازی بر اساس نام دسته

        /// <summary>
        /// Every list query gets two restrictions: the group_id filter applied by FilterByInt, and
        /// a WhereIn subquery that keeps only categories whose group has the caller's user_id. For
        /// example, if the caller owns groups 3 and 7, a request filtered to group_id 9 returns no
        /// rows.
        /// </summary>
        protected override void ApplyFilters(Query query)
        {
            FilterByInt(query, "group_id");
            query.WhereIn("group_id", new global::Modules.NoteBook.Model.NoteBookGroup().disableCacheConnection().Query()
                .Where("user_id", ApiAuth.UserId(Request)).Select("id"));
        }

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id)
        {
            // Ownership is checked before FindResult, so a category in another user's group gets
            // the same 404 as a missing id.
            if (!OwnsCat(id)) return ApiNotFound("موردی یافت نشد");
            return FindResult(id);
        }

        [HttpPost, Route(""), ApiPermission("NoteBook")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("NoteBook")]
        public IHttpActionResult Update(int id, [FromBody] JObject body)
        {
            if (!OwnsCat(id)) return ApiNotFound("موردی یافت نشد");
            return UpdateResult(id, body);
        }

        /// <summary>
        /// Returns true only when the category exists and its group_id names a group whose user_id
        /// is the caller. It counts matching groups instead of loading the group row. A null row
        /// short-circuits the &amp;&amp; and returns false before the group query runs.
        /// </summary>
        private bool OwnsCat(int id)
        {
            var row = FindScoped(id);
            return row != null && new global::Modules.NoteBook.Model.NoteBookGroup().disableCacheConnection().Query()
                .Where("id", row.group_id).Where("user_id", ApiAuth.UserId(Request)).Count<int>() > 0;
        }

        [HttpDelete, Route("{id:int}"), ApiPermission("NoteBook")]
        public IHttpActionResult Destroy(int id)
        {
            // The ownership check runs before the items under this category are deleted, so a
            // failed check removes nothing.
            if (!OwnsCat(id)) return ApiNotFound("موردی یافت نشد");

            // یادداشت‌های این دسته نیز حذف می‌شوند
            new global::Modules.NoteBook.Model.NoteBookItem().disableCacheConnection().Query().Where("cat_id", id).Delete();

            return DeleteResult(id);
        }

protected override object BuildData(JObject input, Validator validator, global::Modules.NoteBook.Model.NoteBookCat existing)
        {
            var title = (string)input["title"] ?? "";
            // group_id is taken from the body, then from the stored row, then set to 0. Because 0
            // fails RequirePositive, a new category must name its group.
            var groupId = (int?)input["group_id"] ?? existing?.group_id ?? 0;

            validator.RequireString("title", title, "عنوان");
            validator.RequirePositive("group_id", groupId, "گروه");

            return new
            {
                title = title,
                group_id = groupId
            };
        }
    }

    /// <summary>یادداشت‌های یادداشت‌بانک (notebook_item).</summary>
    [RoutePrefix("api/v1/notebook/items")]
    [ApiAuthorize]
    public class NoteBookItemController : CrudApiController<global::Modules.NoteBook.Model.NoteBookItem>
    {
        protected override string[] SearchColumns => new[] { "title", "body" };

        /// <summary>
        /// List requests are narrowed only by the cat_id filter applied by FilterByInt.
        /// </summary>
        protected override void ApplyFilters(Query query) => FilterByInt(query, "cat_id");

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        [HttpPost, Route(""), ApiPermission("NoteBook")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("NoteBook")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}"), ApiPermission("NoteBook")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, global::Modules.NoteBook.Model.NoteBookItem existing)
        {
            var title = (string)input["title"] ?? "";
            // cat_id resolves from the body, then the stored row, then 0. A create without cat_id
            // therefore fails RequirePositive.
            var catId = (int?)input["cat_id"] ?? existing?.cat_id ?? 0;

            validator.RequireString("title", title, "عنوان");
            validator.RequirePositive("cat_id", catId, "دسته");

            // A dictionary is used instead of an anonymous object so that the date entry can be
            // replaced below. group_id is not validated, and it becomes 0 when neither the body
            // nor the stored row supplies it.
            var data = new Dictionary<string, object>
            {
                ["title"] = title,
                ["body"] = (string)input["body"] ?? existing?.body,
                ["cat_id"] = catId,
                ["group_id"] = (int?)input["group_id"] ?? existing?.group_id ?? 0,
                ["date"] = DateTime.Now,
            };

            // The date resolves in three steps. A body value that DateTime.TryParse accepts, using
            // the server's current culture, wins. Otherwise an update keeps the stored date, and a
            // create keeps the DateTime.Now set above. A non-empty body value that fails to parse
            // is ignored in the same way as a missing one.
            var dateStr = (string)input["date"];
            if (!string.IsNullOrWhiteSpace(dateStr) && DateTime.TryParse(dateStr, out var parsed))
            {
                data["date"] = parsed;
            }
            else if (existing != null)
            {
                data["date"] = existing.date;
            }

            return data;
        }
    }
}
