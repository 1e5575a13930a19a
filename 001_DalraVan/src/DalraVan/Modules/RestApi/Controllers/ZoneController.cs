/*
 * Serves zone records over an authorized REST API under api/v1/zones, handing listing, lookup,
 * create, update and delete to the shared CRUD base class. Writes also need the Estate permission.
 * A separate route lists one parent's direct children by name, and BuildData turns a JSON body
 * into validated name and parent_id fields.
 */
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using DalraVan.Modules.Zone.Model;
using SqlKata.Execution;
using System.Web.Http;

namespace DalraVan.Modules.RestApi.Controllers
{
    [RoutePrefix("api/v1/zones")]
    [ApiAuthorize]
    public class ZoneController : CrudApiController<ZoneModel>
    {
        protected override string[] SearchColumns => new[] { "name" };
        protected override bool OrderDesc => false;

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        // زیرمنطقه‌های یک والد
        [HttpGet, Route("children/{parentId:int}")]
        public IHttpActionResult Children(int parentId)
        {
            // Filters on parent_id alone, so only direct children come back, not deeper
            // descendants.
            var list = new ZoneModel().disableCacheConnection().Query()
                        .Where("parent_id", parentId)
                        .OrderBy("name")
                        .Get<ZoneModel>();
            return ApiOk(list);
        }

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        [HttpPost, Route(""), ApiPermission("Estate")]
        public IHttpActionResult Store([FromBody] Newtonsoft.Json.Linq.JObject body)
            => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("Estate")]
        public IHttpActionResult Update(int id, [FromBody] Newtonsoft.Json.Linq.JObject body)
            => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}"), ApiPermission("Estate")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(Newtonsoft.Json.Linq.JObject input, Validator validator, ZoneModel existing)
        {
            // A missing or null name becomes an empty string, so RequireString checks a string
            // rather than null.
            string name = (string)input["name"] ?? "";
            validator.RequireString("name", name, "نام منطقه");
            // Falls back in order: the body's parent_id, then the existing row's, then 0; an
            // update that omits it on a zone with parent 5 keeps 5.
            return new { name, parent_id = ((int?)input["parent_id"]).HasValue ? ((int?)input["parent_id"]).Value : (existing?.parent_id ?? 0) };
        }
    }
}
