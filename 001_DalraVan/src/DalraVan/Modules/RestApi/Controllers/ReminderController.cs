/*
 * Manages personal reminders through the generic CRUD base, scoped to the caller, searchable by
 * title and description and filterable by cat_id. BuildData requires a title and a positive
 * category and fills the other columns from the body or the stored row. Start and end dates go
 * through AssignDate, so both keys are always present, while repeat_date is set only when it
 * parses.
 */
using DalraVan.Modules.Reminder.Model;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>یادآورهای شخصی</summary>
    [RoutePrefix("api/v1/reminders")]
    [ApiAuthorize]
    public class ReminderController : CrudApiController<ReminderModel>
    {
        protected override string[] SearchColumns => new[] { "title", "description" };
        protected override bool ScopeToUser => true;
        protected override void ApplyFilters(SqlKata.Query query) => FilterByInt(query, "cat_id");

        [HttpGet, Route("")] public IHttpActionResult Index() => ListResult();
        [HttpGet, Route("{id:int}")] public IHttpActionResult Show(int id) => FindResult(id);
        [HttpPost, Route(""), ApiPermission("Reminder")] public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);
        [HttpPut, Route("{id:int}"), ApiPermission("Reminder")] public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);
        [HttpDelete, Route("{id:int}"), ApiPermission("Reminder")] public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, ReminderModel existing)
        {
            string title = (string)input["title"] ?? "";
            // A missing cat_id keeps the stored category on update and becomes 0 on create, which
            // RequirePositive rejects.
            int catId = (int?)input["cat_id"] ?? (existing != null ? existing.cat_id : 0);

            validator.RequireString("title", title, "عنوان");
            validator.RequirePositive("cat_id", catId, "دسته‌بندی");

            var data = new Dictionary<string, object>
            {
                ["cat_id"] = catId,
                ["type"] = (string)input["type"] ?? existing?.type ?? "custom",
                ["title"] = title,
                ["description"] = (string)input["description"] ?? existing?.description,
                ["status"] = (bool?)input["status"] ?? existing?.status ?? false,
                ["table_name"] = (string)input["table_name"] ?? existing?.table_name,
                ["table_id"] = (int?)input["table_id"] ?? existing?.table_id ?? 0,
                ["repeat_count"] = (int?)input["repeat_count"] ?? existing?.repeat_count ?? 0,
                ["user_id"] = ApiAuth.UserId(Request)
            };

            // Both dates always end up in the map, unlike repeat_date below, which is left out
            // when absent or invalid.
            AssignDate(data, "start_date", (string)input["start_date"], existing?.start_date);
            AssignDate(data, "end_date", (string)input["end_date"], existing?.end_date);

            if (input["repeat_date"] != null && (string)input["repeat_date"] != "" &&
                DateTime.TryParse((string)input["repeat_date"], out DateTime rd))
                data["repeat_date"] = rd;

            return data;
        }

        /// <summary>
        /// Chooses the date for key in this order: a parsable value, then the stored fallback, then
        /// DateTime.Now. For example, "start_date":"abc" on create stores the current time, while
        /// on update it keeps the stored start_date.
        /// </summary>
        private static void AssignDate(Dictionary<string, object> data, string key, string value, DateTime? fallback)
        {
            if (!string.IsNullOrWhiteSpace(value) && DateTime.TryParse(value, out DateTime dt))
                data[key] = dt;
            else if (fallback.HasValue)
                data[key] = fallback.Value;
            else
                data[key] = DateTime.Now;
        }
    }
}
