/*
 * Records report entries against the caller's reminders through the generic CRUD base, scoped to
 * the user and filterable by reminder_id. BuildData checks that the referenced reminder belongs to
 * the same user and requires a description. It then passes the rest of the body to AutoData along
 * with user_id and, for new rows, a created_at timestamp.
 */
using DalraVan.Modules.Reminder.Model;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>گزارش‌های یادآور</summary>
    [RoutePrefix("api/v1/reminder-reports")]
    [ApiAuthorize]
    public class ReminderReportController : CrudApiController<ReminderReport>
    {
        protected override string[] SearchColumns => new[] { "description" };
        protected override bool ScopeToUser => true;
        protected override void ApplyFilters(SqlKata.Query query) => FilterByInt(query, "reminder_id");

        [HttpGet, Route("")] public IHttpActionResult Index() => ListResult();
        [HttpGet, Route("{id:int}")] public IHttpActionResult Show(int id) => FindResult(id);
        [HttpPost, Route(""), ApiPermission("Reminder")] public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);
        [HttpPut, Route("{id:int}"), ApiPermission("Reminder")] public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);
        [HttpDelete, Route("{id:int}"), ApiPermission("Reminder")] public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, ReminderReport existing)
        {
            // Both reminder_id and description fall back to the stored row, so an update may leave
            // them out.
            int reminderId = (int?)input["reminder_id"] ?? (existing != null ? existing.reminder_id : 0);
            string description = (string)input["description"] ?? existing?.description;

            validator.RequirePositive("reminder_id", reminderId, "یادآور");
            // The lookup runs only for a positive id; 0 has already been flagged by
            // RequirePositive.
            if (reminderId > 0)
            {
                // Matches on both id and the caller's user_id, so another user's reminder is
                // reported as not found instead of being linked.
                ReminderModel reminder = new ReminderModel()
                    .disableCacheConnection()
                    .Query()
                    .Where("id", reminderId)
                    .Where("user_id", ApiAuth.UserId(Request))
                    .FirstOrDefault<ReminderModel>();
                if (reminder == null)
                    validator.Add("reminder_id", "یادآور یافت نشد");
            }
            validator.RequireString("description", description, "توضیحات");

            var data = new Dictionary<string, object> { ["user_id"] = ApiAuth.UserId(Request) };
            // created_at is stamped only on create, and only when the body omits it or sends JSON
            // null; a supplied value is left for AutoData to map.
            if (existing == null && (input["created_at"] == null || input["created_at"].Type == JTokenType.Null))
                data["created_at"] = DateTime.Now;

            return AutoData(input, existing, data);
        }
    }
}
