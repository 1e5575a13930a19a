using System.Collections.Generic;
using System.Data;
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
    // EstateController — مدیریت ملک (پرونده املاک).
    // ----------------------------------------------------------------
    // مسیرها (همه نیازمند تاکن):
    //   GET    /api/v1/estates                       لیست (جستجو) — فقط ملک‌های خود کاربر
    //   GET    /api/v1/estates/{id}                  یک ملک را می‌آورد
    //   POST   /api/v1/estates                       ایجاد — فقط با مجوز ایجاد
    //   PUT    /api/v1/estates/{id}                  ویرایش — فقط با مجوز ویرایش
    //   DELETE /api/v1/estates/{id}                  حذف — فقط با مجوز حذف
    //
    //   PUT    /api/v1/estates/{id}/features         جایگزینی فهرست امکانات ملک
    //
    // مالکین ملک: مسیرهای مستقل خودشان در EstateOwnerController.

    [RoutePrefix("api/v1/estates")]
    [ApiAuthorize]
    public class EstateController : CrudApiController<EstateModel>
    {
        // جدول estate فیلد title ندارد؛ متن جستجو روی فیلدهای واقعی.
        protected override string[] SearchColumns =>
            new[] { "code", "estate_loction", "estate_additional_details", "estate_suitable_for" };

        // هر پرونده متعلق به کاربر است: لیست و دسترسی فقط به ملک خود کاربر
        protected override bool ScopeToUser => true;

        // ---- GET /estates -----------------------------------------
        [HttpGet]
        [Route("")]
        public IHttpActionResult Index() => ListResult();

        // ---- GET /estates/{id} ------------------------------------
        // ملک + طبقه‌ها + امکانات + فایل‌ها + اشتراک‌های ملک.
        [HttpGet]
        [Route("{id:int}")]
        public IHttpActionResult Show(int id)
        {
            // With ScopeToUser on, another user's estate id returns 404, the same as an id that
            // does not exist.
            var estate = FindScoped(id);
            if (estate == null) return ApiNotFound();

            // One response carries the estate together with its floors, features, files and
            // shares, so the client needs no follow-up calls.
            return ApiOk(new
            {
                estate,
                floors = estate.floors(),
                features = estate.features(99999),
                files = estate.files(),
                share = estate.share(),
            });
        }

        // ---- POST /estates ----------------------------------------
        // مجوز ایجاد `Estate.Create`.
        [HttpPost]
        [Route("")]
        [ApiPermission("Estate.Create")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        // ---- PUT /estates/{id} ------------------------------------
        // مجوز `Estate.Edit`.
        [HttpPut]
        [Route("{id:int}")]
        [ApiPermission("Estate.Edit")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        // ---- DELETE /estates/{id} ---------------------------------
        // مجوز `Estate.Delete`.
        [HttpDelete]
        [Route("{id:int}")]
        [ApiPermission("Estate.Delete")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        // ---- PUT /estates/{id}/features --------------------------
        // فهرست امکانات ملک را به‌طور کامل جایگزین می‌کند (حذف و درج دوباره).
        [HttpPut]
        [Route("{id:int}/features")]
        [ApiPermission("Estate.Edit")]
        public IHttpActionResult SetFeatures(int id, [FromBody] JObject body)
        {
            var estate = FindScoped(id);   // فقط ملک خودِ کاربر
            if (estate == null) return ApiNotFound();

            // Tokens that don't parse as int are skipped without error. Duplicates are kept, and
            // each one becomes its own row.
            var itemIds = new List<int>();
            // A missing or non-array item_ids counts as an empty list, which clears every feature
            // of the estate.
            var items = body?["item_ids"] as JArray;
            if (items != null)
                foreach (var token in items)
                    if (int.TryParse(token.ToString(), out int itemId))
                        itemIds.Add(itemId);

            // Old rows are removed first so the stored set matches the request exactly. Every
            // inserted row is marked checked.
            new EstateFeatureModel().disableCacheConnection().Query()
                .Where("estate_id", id).Delete();

            foreach (int itemId in itemIds)
                new EstateFeatureModel().disableCacheConnection().Insert(new
                {
                    estate_id = id,
                    item_id = itemId,
                    is_checked = true,
                });

            // Features are read back after the inserts, so the response shows what was stored, not
            // the raw request.
            return ApiOk(estate.features(99999), "امکانات ملک ذخیره شد");
        }

        // ---------------- اعتبارسنجی و داده ----------------
        protected override object BuildData(JObject input, Validator validator, EstateModel existing)
        {
            // user_id is taken from the token, never from the body.
            var extra = new Dictionary<string, object>
            {
                ["user_id"] = ApiAuth.UserId(Request),
            };
            // ملک تازه بدون تاریخ ثبت: تاریخ همان لحظهٔ ساخت.
            if (existing == null && (input["created_at"] == null || input["created_at"].Type == JTokenType.Null))
                extra["created_at"] = System.DateTime.Now;
            // On create, a created_at that is absent or JSON null becomes the server's local time.
            // An explicit value is passed through. Updates never add a created_at here.
            return AutoData(input, existing, extra);
        }
    }
}
