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
    // EstateEnumItemController — گزینه‌ها (زیر-موردهای گروه‌ها).
    // همچنین لیست با فیلتر ?key= (کلید گروه) دارد.
    //
    // وقتی is_default=true نوشته شود، بقیه موارد همان گروه به
    // is_default=false می‌روند.
    // ----------------------------------------------------------------
    // مسیرها:
    //   GET    /api/v1/estate-enums/items                      همه (+ ?group_id= / ?key=)
    //   GET    /api/v1/estate-enums/items/{id}                 یک مورد
    //   POST   /api/v1/estate-enums/items                      ایجاد (group_id اجباری) (نیاز به مجوز)
    //   PUT    /api/v1/estate-enums/items/{id}                 ویرایش (نیاز به مجوز)
    //   DELETE /api/v1/estate-enums/items/{id}                 حذف (نیاز به مجوز)

    [RoutePrefix("api/v1/estate-enums/items")]
    [ApiAuthorize]
    public class EstateEnumItemController : CrudApiController<EstateEnumItemModel>
    {
        protected override string[] SearchColumns => new[] { "name" };
        protected override bool OrderDesc => false;

        protected override void ApplyFilters(SqlKata.Query query)
        {
            query.Where("is_delete", false);              // حذف‌شده‌ها هرگز نشان داده نمی‌شوند
            FilterByInt(query, "group_id");                // ?group_id=۱

            // ?key= — کلید گروه.
            string key = QueryValue("key");
            if (!string.IsNullOrEmpty(key))
            {
                var groupId = new EstateEnumGroupModel().disableCacheConnection().Query()
                    .Where("key", key).FirstOrDefault<EstateEnumGroupModel>()?.id ?? 0;
                query.Where("group_id", groupId);
            }
        }

        // ---- GET /estate-enums/items ------------------------------
        [HttpGet]
        [Route("")]
        public IHttpActionResult Index() => ListResult();

        // ---- GET /estate-enums/items/{id} -------------------------
        [HttpGet]
        [Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        // ---- POST /estate-enums/items -----------------------------
        [HttpPost]
        [Route("")]
        [ApiPermission("Estate.Enums")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        // ---- PUT /estate-enums/items/{id} -------------------------
        [HttpPut]
        [Route("{id:int}")]
        [ApiPermission("Estate.Enums")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        // ---- DELETE /estate-enums/items/{id} ----------------------
        [HttpDelete]
        [Route("{id:int}")]
        [ApiPermission("Estate.Enums")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        // ---------------- اعتبارسنجی و داده ----------------
        protected override object BuildData(JObject input, Validator validator, EstateEnumItemModel existing)
        {
            // گزینهٔ بدون گروه پذیرفته نمی‌شود.
            int groupId = (int?)input["group_id"] ?? existing?.group_id ?? 0;

            string name = (string)input["name"] ?? existing?.name;
            validator.RequireString("name", name, "نام");
            validator.RequirePositive("group_id", groupId, "گروه");

            bool isDefault = (bool?)input["is_default"] ?? existing?.is_default ?? false;

            // فقط یک پیش‌فرض در هر گروه.
            if (isDefault && groupId > 0 && !validator.HasErrors)
                new EstateEnumItemModel().disableCacheConnection().Query()
                    .Where("group_id", groupId).Update(new { is_default = false });

            return new
            {
                name,
                group_id = groupId,
                is_default = isDefault,
                is_delete = false,
            };
        }
    }
}
