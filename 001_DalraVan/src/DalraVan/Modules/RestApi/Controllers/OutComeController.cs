/*
 * Serves the accounting outcome records over HTTP, with each route handing off to a result helper
 * of the generic CRUD base class. The one piece of its own logic is BuildData, which checks the
 * name and gathers the values to save.
 */
using System.Web.Http;
using DalraVan.Modules.Accounting.Model;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;

namespace DalraVan.Modules.RestApi.Controllers
{
    [RoutePrefix("api/v1/accounting/outcomes")]
    [ApiAuthorize]
    public class OutComeController : CrudApiController<OutComeModel>
    {
        protected override string[] SearchColumns => new[] { "name", "description" };
        protected override bool ScopeToUser => false;

        [HttpGet, Route("")] public IHttpActionResult Index() => ListResult();
        [HttpGet, Route("{id:int}")] public IHttpActionResult Show(int id) => FindResult(id);
        /// <summary>
        /// Every route needs ApiAuthorize; create, update and delete also need the "Accounting"
        /// permission.
        /// </summary>
        [HttpPost, Route(""), ApiPermission("Accounting")] public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);
        [HttpPut, Route("{id:int}"), ApiPermission("Accounting")] public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);
        [HttpDelete, Route("{id:int}"), ApiPermission("Accounting")] public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, OutComeModel existing)
        {
            // The name falls back to the stored record's name, so an update body may omit it. On
            // create `existing` is null, so the body must supply it.
            validator.RequireString("name", (string)input["name"] ?? existing?.name, "عنوان");
            // user_id comes from the authenticated request, not from the body.
            return AutoData(input, existing, new System.Collections.Generic.Dictionary<string, object> { ["user_id"] = ApiAuth.UserId(Request) });
        }
    }
}
