/*
 * Manages teammates under api/v1/teammates. Listing and showing need only an authorized caller,
 * and create, update and delete also need the Teammate permission. BuildData requires a name and
 * stamps the caller's user id onto the data built by AutoData.
 */
using System.Collections.Generic;
using System.Web.Http;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using global::Modules.Teammate.Model;
using Newtonsoft.Json.Linq;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>همکاران (REST/v1)</summary>
    [RoutePrefix("api/v1/teammates")]
    [ApiAuthorize]
    public class TeammateController : CrudApiController<TeammateModel>
    {
        /// <summary>
        /// Search covers these columns exactly as named, including fmaily; ScopeToUser turns on the
        /// base class's per-user option.
        /// </summary>
        protected override string[] SearchColumns => new[] { "name", "fmaily", "mobile", "national_code" };
        protected override bool ScopeToUser => true;

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        // نام اجباری؛ سایر فیلدها اختیاری
        [HttpPost, Route(""), ApiPermission("Teammate")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("Teammate")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}"), ApiPermission("Teammate")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, TeammateModel existing)
        {
            // On update the stored name stands in when the body omits name, so a PUT without name
            // passes, while an empty string sent explicitly is not replaced.
            validator.RequireString("name", (string)input["name"] ?? existing?.name, "نام");
            // All other fields go through AutoData, and user_id is set from the authenticated
            // request on both create and update.
            return AutoData(input, existing, new Dictionary<string, object> { ["user_id"] = ApiAuth.UserId(Request) });
        }
    }
}
