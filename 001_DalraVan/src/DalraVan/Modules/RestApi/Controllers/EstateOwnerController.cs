using System.Collections.Generic;
using System.Web.Http;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;

namespace DalraVan.Modules.RestApi.Controllers
{
    // ----------------------------------------------------------------
    // EstateOwnerController — مالکین: مسیرهای مستقل مالکین.
    // ----------------------------------------------------------------
    // مسیرها (همه نیازمند تاکن):
    //   GET    /api/v1/estate-owners                  جستجو و صفحه‌بندی
    //   GET    /api/v1/estate-owners/{id}             یک مالک را می‌آورد
    //   POST   /api/v1/estate-owners                  ایجاد — فقط با مجوز Estate
    //   PUT    /api/v1/estate-owners/{id}             ویرایش — فقط با مجوز Estate
    //   DELETE /api/v1/estate-owners/{id}             حذف — فقط با مجوز Estate

    [RoutePrefix("api/v1/estate-owners")]
    [ApiAuthorize]
    public class EstateOwnerController : CrudApiController<EstateOwnerModel>
    {
        /// <summary>
        /// Search spans name, mobile, tel and national_code, so an owner can be found by any of
        /// them.
        /// </summary>
        protected override string[] SearchColumns =>
            new[] { "name", "mobile", "tel", "national_code" };

        // فقط مالکین خود کاربر
        protected override bool ScopeToUser => true;

        // ---- GET /estate-owners -----------------------------------
        [HttpGet]
        [Route("")]
        public IHttpActionResult Index() => ListResult();

        // ---- GET /estate-owners/{id} ------------------------------
        [HttpGet]
        [Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        // ---- POST /estate-owners ----------------------------------
        // مالک برای خودِ کاربر ساخته می‌شود.
        [HttpPost]
        [Route("")]
        [ApiPermission("Estate")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        // ---- PUT /estate-owners/{id} ------------------------------
        [HttpPut]
        [Route("{id:int}")]
        [ApiPermission("Estate")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        // ---- DELETE /estate-owners/{id} ---------------------------
        [HttpDelete]
        [Route("{id:int}")]
        [ApiPermission("Estate")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        // ---------------- اعتبارسنجی و داده ----------------
        protected override object BuildData(JObject input, Validator validator, EstateOwnerModel existing)
        {
            // On update, an omitted name keeps the stored one. A new owner must have a name.
            validator.RequireString("name", (string)input["name"] ?? existing?.name, "نام و نام خانوادگی");
            // user_id comes from the token. With ScopeToUser on, this ties the owner to the
            // caller, so list, lookup, update and delete reach it only for them.
            return AutoData(input, existing, new Dictionary<string, object>
            {
                ["user_id"] = ApiAuth.UserId(Request),
            });
        }
    }
}
