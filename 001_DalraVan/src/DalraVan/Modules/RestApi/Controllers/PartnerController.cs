/*
 * Exposes CRUD endpoints for partner records under api/v1/partners. Every action carries
 * ApiAuthorize, and the write actions also require the "Partner" permission.
 */
using Newtonsoft.Json.Linq;
using System.Web.Http;
using DalraVan.Modules.Partner.Model;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>شرکا (wow8_partner).</summary>
    [RoutePrefix("api/v1/partners")]
    [ApiAuthorize]
    public class PartnerController : CrudApiController<PartnerModel>
    {
        protected override string[] SearchColumns => new[] { "title" };

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        [HttpPost, Route(""), ApiPermission("Partner")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("Partner")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}"), ApiPermission("Partner")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, PartnerModel existing)
        {
            // Only title is read from the body, and it has no fallback to the stored value, so
            // every update must resend it. user_id is written from the authenticated caller on
            // both create and update.
            var title = (string)input["title"] ?? "";
            validator.RequireString("title", title, "عنوان");
            return new
            {
                title = title,
                user_id = ApiAuth.UserId(Request)
            };
        }
    }
}
