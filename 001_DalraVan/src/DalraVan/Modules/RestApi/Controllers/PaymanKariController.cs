/*
 * Groups five CRUD controllers for contracting projects and their child tables (categories,
 * people, items and floors) under api/v1/peymankari. All of them carry ApiAuthorize, and their
 * write actions also need the "PaymanKari" permission. People, items and floors link to a project
 * through peyman_kari_id: list requests can filter on it with FilterByInt, and BuildData requires
 * it to be positive. The project, people and item controllers validate a few fields and then pass
 * the whole body to AutoData, while the category and floor controllers build their column set
 * explicitly.
 */
using DalraVan.Modules.PeymanKari.Model;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;
using System.Web.Http;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>پروژه‌های پیمانکاری و جدول‌های زیرمجموعه آن.</summary>
    [RoutePrefix("api/v1/peymankari/projects")]
    [ApiAuthorize]
    public class PaymanKariController : CrudApiController<PaymanKariModel>
    {
        protected override string[] SearchColumns => new[] { "name", "mobile", "phone", "address" };

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        [HttpPost, Route(""), ApiPermission("PaymanKari")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("PaymanKari")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}"), ApiPermission("PaymanKari")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, PaymanKariModel existing)
        {
            // name is checked using the body value or, if it is absent, the stored one, so an
            // update may omit it. The checked value is not passed on: the written columns come
            // from AutoData over the raw input and the existing row.
            validator.RequireString("name", (string)input["name"] ?? existing?.name, "نام");
            return AutoData(input, existing);
        }
    }

    /// <summary>دسته‌بندی‌های پروژه پیمانکاری.</summary>
    [RoutePrefix("api/v1/peymankari/cats")]
    [ApiAuthorize]
    public class PaymanKariCatController : CrudApiController<PaymanKariCatModel>
    {
        protected override string[] SearchColumns => new[] { "name" };
        protected override bool OrderDesc => false; // مرتب‌سازی بر اساس نام دسته

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        [HttpPost, Route(""), ApiPermission("PaymanKari")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("PaymanKari")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}"), ApiPermission("PaymanKari")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, PaymanKariCatModel existing)
        {
            // Unlike the project controller, this name has no fallback to the stored row, so
            // updates must resend it. The returned object contains only name.
            var name = (string)input["name"] ?? "";
            validator.RequireString("name", name, "نام");
            return new { name = name };
        }
    }

    /// <summary>پیمانکاران / افراد جدول پروژه پیمانکاری.</summary>
    [RoutePrefix("api/v1/peymankari/people")]
    [ApiAuthorize]
    public class PaymanKariPeopleController : CrudApiController<PaymanKariPepoleModel>
    {
        protected override string[] SearchColumns => new[] { "name", "mobile", "national_code" };

        /// <summary>
        /// List requests can be narrowed to one project through peyman_kari_id.
        /// </summary>
        protected override void ApplyFilters(SqlKata.Query query) => FilterByInt(query, "peyman_kari_id");

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        [HttpPost, Route(""), ApiPermission("PaymanKari")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("PaymanKari")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}"), ApiPermission("PaymanKari")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, PaymanKariPepoleModel existing)
        {
            // name validation mirrors the project controller's.
            validator.RequireString("name", (string)input["name"] ?? existing?.name, "نام");
            // peyman_kari_id resolves from the body, then the stored row, then 0. For example, a
            // create body without it gives 0, which fails RequirePositive.
            var peymanKariId = (int?)input["peyman_kari_id"] ?? existing?.peyman_kari_id ?? 0;
            validator.RequirePositive("peyman_kari_id", peymanKariId, "پروژه");
            // The validated id is not written directly; AutoData builds the stored columns from
            // input and existing.
            return AutoData(input, existing);
        }
    }

    /// <summary>اقلام پروژه پیمانکاری (جدول‌های فرعی).</summary>
    [RoutePrefix("api/v1/peymankari/items")]
    [ApiAuthorize]
    public class PaymanKariItemController : CrudApiController<PaymanKariItemModel>
    {
        protected override string[] SearchColumns => new[] { "name", "dic" };

        /// <summary>
        /// Both filters are applied to the same query, so items can be narrowed by project id, by
        /// person id, or by both.
        /// </summary>
        protected override void ApplyFilters(SqlKata.Query query)
        {
            FilterByInt(query, "peyman_kari_id");
            FilterByInt(query, "peyman_kari_pepole_id");
        }

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        [HttpPost, Route(""), ApiPermission("PaymanKari")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("PaymanKari")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}"), ApiPermission("PaymanKari")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, PaymanKariItemModel existing)
        {
            // Only the project link is validated here; no name or other field is required, so a
            // body with just a positive peyman_kari_id passes the validator.
            var peymanKariId = (int?)input["peyman_kari_id"] ?? existing?.peyman_kari_id ?? 0;
            validator.RequirePositive("peyman_kari_id", peymanKariId, "پروژه");
            return AutoData(input, existing);
        }
    }

    /// <summary>طبقه‌های پروژه پیمانکاری.</summary>
    [RoutePrefix("api/v1/peymankari/floors")]
    [ApiAuthorize]
    public class PaymanKariFloorController : CrudApiController<PaymanKariFloorModel>
    {
        protected override string[] SearchColumns => new[] { "name" };
        protected override bool OrderDesc => false; // مرتب‌سازی بر اساس نام طبقه

        protected override void ApplyFilters(SqlKata.Query query) => FilterByInt(query, "peyman_kari_id");

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        [HttpPost, Route(""), ApiPermission("PaymanKari")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("PaymanKari")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}"), ApiPermission("PaymanKari")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, PaymanKariFloorModel existing)
        {
            // Here name falls back to the stored value, so an update may omit either field. The
            // result contains exactly the two validated columns instead of going through AutoData.
            var name = (string)input["name"] ?? existing?.name;
            var peymanKariId = (int?)input["peyman_kari_id"] ?? existing?.peyman_kari_id ?? 0;
            validator.RequireString("name", name, "نام");
            validator.RequirePositive("peyman_kari_id", peymanKariId, "پروژه");
            return new { name = name, peyman_kari_id = peymanKariId };
        }
    }
}
