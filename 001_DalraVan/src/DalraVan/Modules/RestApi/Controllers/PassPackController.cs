/*
 * Serves password entries under api/v1/passwords as a CRUD controller with ScopeToUser enabled,
 * and the write actions need the "Password" permission. BuildData maps name, password and
 * description from the JSON body and stamps the caller's user_id.
 */
using DalraVan.Modules.Password.Model;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;
using System.Web.Http;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>مدیریت رمزهای عبور (package_password).</summary>
    [RoutePrefix("api/v1/passwords")]
    [ApiAuthorize]
    public class PassPackController : CrudApiController<PassPackModel>
    {
        protected override string[] SearchColumns => new[] { "name", "description" };
        protected override bool ScopeToUser => true;

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        [HttpPost, Route(""), ApiPermission("Password")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("Password")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}"), ApiPermission("Password")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, PassPackModel existing)
        {
            // name has no fallback to the stored value, so an update must resend it or fail
            // RequireString.
            var name = (string)input["name"] ?? "";
            // If the body omits password, an update keeps the stored value, so other fields can
            // change without resending it. On a create, the omitted password becomes empty and
            // fails RequireString.
            var password = (string)input["password"] ?? existing?.password ?? "";

            validator.RequireString("name", name, "نام");
            validator.RequireString("password", password, "رمز عبور");

            return new
            {
                name = name,
                password = password,
                description = (string)input["description"] ?? existing?.description,
                user_id = ApiAuth.UserId(Request)
            };
        }
    }
}
