/*
 * Serves the caller's reminder categories through the generic CRUD base, scoped to the user and
 * listed in ascending order, with writes gated by the Reminder permission. BuildData requires a
 * title and returns an anonymous object, not the dictionary the other controllers build.
 */
using DalraVan.Modules.Reminder.Model;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;
using System.Web.Http;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>دسته‌بندی‌های یادآوری</summary>
    [RoutePrefix("api/v1/reminder-cats")]
    [ApiAuthorize]
    public class ReminderCatController : CrudApiController<ReminderCat>
    {
        protected override string[] SearchColumns => new[] { "title" };
        protected override bool ScopeToUser => true;
        protected override bool OrderDesc => false;

        [HttpGet, Route("")] public IHttpActionResult Index() => ListResult();
        [HttpGet, Route("{id:int}")] public IHttpActionResult Show(int id) => FindResult(id);
        [HttpPost, Route(""), ApiPermission("Reminder")] public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);
        [HttpPut, Route("{id:int}"), ApiPermission("Reminder")] public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);
        [HttpDelete, Route("{id:int}"), ApiPermission("Reminder")] public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, ReminderCat existing)
        {
            // title has no fallback to the stored row, so an update must resend it or fail the
            // required check.
            string title = (string)input["title"] ?? "";
            validator.RequireString("title", title, "عنوان");

            return new
            {
                title,
                is_default = (bool?)input["is_default"] ?? existing?.is_default ?? false,
                user_id = ApiAuth.UserId(Request)
            };
        }
    }
}
