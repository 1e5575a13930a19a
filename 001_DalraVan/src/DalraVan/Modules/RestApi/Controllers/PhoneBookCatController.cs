/*
 * Provides CRUD endpoints for phone-book categories under api/v1/phonebook/cats, with OrderDesc
 * turned off and the write actions gated by the "PhoneBook" permission. BuildData takes title and
 * parent_id from the body and user_id from the authenticated caller.
 */
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;
using System.Web.Http;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>دسته‌های دفترچه تلفن (phone_book_cat).</summary>
    [RoutePrefix("api/v1/phonebook/cats")]
    [ApiAuthorize]
    public class PhoneBookCatController : CrudApiController<global::Modules.PhoneBook.Model.PhoneBookCat>
    {
        protected override string[] SearchColumns => new[] { "title" };
        protected override bool OrderDesc => false; // مرتب‌سازی بر اساس نام دسته

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        [HttpPost, Route(""), ApiPermission("PhoneBook")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("PhoneBook")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}"), ApiPermission("PhoneBook")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, global::Modules.PhoneBook.Model.PhoneBookCat existing)
        {
            // title is required on every write and has no fallback to the stored value, so updates
            // must resend it.
            var title = (string)input["title"] ?? "";
            validator.RequireString("title", title, "عنوان");
            return new
            {
                title = title,
                user_id = ApiAuth.UserId(Request),
                parent_id = (int?)input["parent_id"] ?? existing?.parent_id ?? 0
            };
        }
    }
}
