using System.Web.Http;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;

namespace DalraVan.Modules.RestApi.Controllers
{
    // ----------------------------------------------------------------
    // EstateFloorController — سطح‌های ملک.
    //
    // متن سطح ستون «description» است.
    // ----------------------------------------------------------------
    // مسیرها (همه نیازمند تاکن، مثل EstateController):
    //   GET    /api/v1/estate-floors            لیست (مثلاً ?estate_id=1)
    //   GET    /api/v1/estate-floors/{id}       یک سطح ملک را می‌آورد
    //   POST   /api/v1/estate-floors            ایجاد — فقط با مجوز پرونده املاک (Estate)
    //   PUT    /api/v1/estate-floors/{id}       ویرایش — فقط با مجوز پرونده املاک
    //   DELETE /api/v1/estate-floors/{id}       حذف — فقط با مجوز پرونده املاک

    [RoutePrefix("api/v1/estate-floors")]
    [ApiAuthorize]
    public class EstateFloorController : CrudApiController<EstateFloorModel>
    {
        /// <summary>
        /// Search runs on description, the column that holds a floor's text.
        /// </summary>
        protected override string[] SearchColumns => new[] { "description" };

        /// <summary>
        /// ?estate_id= limits the list to one estate's floors.
        /// </summary>
        protected override void ApplyFilters(SqlKata.Query query) =>
            FilterByInt(query, "estate_id");   // GET /estate-floors?estate_id=۱

        // ---- GET /estate-floors -----------------------------------
        [HttpGet]
        [Route("")]
        public IHttpActionResult Index() => ListResult();

        // ---- GET /estate-floors/{id} ------------------------------
        [HttpGet]
        [Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        // ---- POST /estate-floors ----------------------------------
        // مجوز پرونده املاک.
        [HttpPost]
        [Route("")]
        [ApiPermission("Estate")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        // ---- PUT /estate-floors/{id} ------------------------------
        [HttpPut]
        [Route("{id:int}")]
        [ApiPermission("Estate")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        // ---- DELETE /estate-floors/{id} ---------------------------
        [HttpDelete]
        [Route("{id:int}")]
        [ApiPermission("Estate")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        // ---------------- اعتبارسنجی و داده ----------------
        protected override object BuildData(JObject input, Validator validator, EstateFloorModel existing)
        {
            // estate_id و floor_id هر دو اجباری‌اند.
            int estateId = (int?)input["estate_id"] ?? existing?.estate_id ?? 0;
            // Each id falls back to the stored value on update and to 0 on create. A request that
            // omits either one on create fails validation.
            int floorId = (int?)input["floor_id"] ?? existing?.floor_id ?? 0;

            validator.RequirePositive("estate_id", estateId, "ملک");
            validator.RequirePositive("floor_id", floorId, "طبقه");

            // The remaining columns come through AutoData, with the existing record as the
            // fallback on update.
            return AutoData(input, existing);
        }
    }
}
