using System.Linq;
using System.Web.Http;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;
using SqlKata.Execution;

namespace DalraVan.Modules.RestApi.Controllers
{
    // ----------------------------------------------------------------
    // EstateCatController — دسته‌های ملک.
    //
    // فقط دسته‌هایی که is_delete=false دارند خوانده می‌شوند.
    //
    // دسته is_default خودکار می‌شود: هر مورد تازه‌ای که is_default=true
    // داشته باشد، بقیه را به false می‌زند.
    // ----------------------------------------------------------------
    // مسیرها (همهٔ این دسترسی‌ها نیازمند تاکن):
    //   GET    /api/v1/estate-cats              لیست (search/sort/صفحه‌بندی)
    //   GET    /api/v1/estate-cats/{id}         یک مورد
    //   POST   /api/v1/estate-cats              ایجاد (نیاز به مجوز)
    //   PUT    /api/v1/estate-cats/{id}         ویرایش (نیاز به مجوز)
    //   DELETE /api/v1/estate-cats/{id}         حذف (نیاز به مجوز)

    [RoutePrefix("api/v1/estate-cats")]
    [ApiAuthorize]
    public class EstateCatController : CrudApiController<EstateCatModel>
    {
        protected override string[] SearchColumns => new[] { "name" };
        protected override bool OrderDesc => false;   // صعودی

        // فقط رکوردهای حذف‌نشده.
        protected override void ApplyFilters(SqlKata.Query query) =>
            query.Where("is_delete", false);

        // ---- GET /estate-cats -------------------------------------
        [HttpGet]
        [Route("")]
        public IHttpActionResult Index() => ListResult();

        // ---- GET /estate-cats/{id} --------------------------------
        [HttpGet]
        [Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        // ---- POST /estate-cats ------------------------------------
        [HttpPost]
        [Route("")]
        [ApiPermission("Estate.Cat")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        // ---- PUT /estate-cats/{id} --------------------------------
        [HttpPut]
        [Route("{id:int}")]
        [ApiPermission("Estate.Cat")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        // ---- DELETE /estate-cats/{id} -----------------------------
        [HttpDelete]
        [Route("{id:int}")]
        [ApiPermission("Estate.Cat")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        // ---------------- اعتبارسنجی و داده ----------------
        protected override object BuildData(JObject input, Validator validator, EstateCatModel existing)
        {
            // On update, an omitted name keeps the stored one.
            string name = (string)input["name"] ?? existing?.name;
            validator.RequireString("name", name, "نام");

            // An omitted is_default keeps the stored flag, and a new category without it is not
            // default. When the flag is true, every row in the table is set to false first,
            // soft-deleted ones included. This record is then saved with true, so it ends up as
            // the only default. Sending false never clears the others.
            bool isDefault = (bool?)input["is_default"] ?? existing?.is_default ?? false;

            // فقط یک مورد می‌تواند پیش‌فرض باشد.
            if (isDefault)
                new EstateCatModel().disableCacheConnection().Query()
                    .Update(new { is_default = false });

            // Only these four columns are written, and other body fields are dropped. is_delete is
            // always written as false. color falls back to "#000" when neither the body nor the
            // record has one.
            return new
            {
                name,
                color = (string)input["color"] ?? existing?.color ?? "#000",
                is_default = isDefault,
                is_delete = false,
            };
        }
    }
}
