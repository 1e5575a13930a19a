/*
 * Publishes option groups as read-only list and single-record routes on top of the generic CRUD
 * base, with an optional exact match on the group key.
 */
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
    // EstateEnumGroupController — گروه‌های گزینه‌های ملک.
    //
    // گروه‌ها از API فقط خواندنی‌اند.
    // ----------------------------------------------------------------
    // مسیرها:
    //   GET /api/v1/estate-enums/groups            لیست گروه‌ها (می‌توان با ?key= فیلتر کرد)
    //   GET /api/v1/estate-enums/groups/{id}       یک گروه

    [RoutePrefix("api/v1/estate-enums/groups")]
    [ApiAuthorize]
    public class EstateEnumGroupController : CrudApiController<EstateEnumGroupModel>
    {
        /// <summary>
        /// Free-text search covers both the display name and the key.
        /// </summary>
        protected override string[] SearchColumns => new[] { "name", "key" };
        protected override bool OrderDesc => false;   // صعودی

        protected override void ApplyFilters(SqlKata.Query query)
        {
            string key = QueryValue("key");
            // An absent or empty key leaves the list unfiltered; a non-empty one must equal the
            // key column exactly.
            if (!string.IsNullOrEmpty(key)) query.Where("key", key);
        }

        [HttpGet]
        [Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet]
        [Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        /// <summary>
        /// No create or update route is declared here; if this hook is ever reached it always
        /// records a validation error and returns no data.
        /// </summary>
        protected override object BuildData(JObject input, Validator validator, EstateEnumGroupModel existing)
        {
            // گروه‌ها قابل ایجاد یا ویرایش نیستند.
            validator.Add("group", "گروه‌ها قابل ویرایش نیستند");
            return null;
        }
    }
}
