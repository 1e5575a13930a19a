/*
 * Exposes sale-contract parties over REST, with each route handing off to a list, find, create,
 * update or delete helper in CrudApiController. Writes also need the EstateSale permission. On
 * create and update, BuildData checks the input and builds the row to save.
 */
using System.Collections.Generic;
using System.Web.Http;
using DalraVan.Modules.Estate.Model.Sale;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;
using SqlKata.Execution;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>طرف‌های قرارداد فروش (فروشنده/خریدار) (REST/v1)</summary>
    [RoutePrefix("api/v1/sale-customers")]
    [ApiAuthorize]
    public class SaleCustomerController : CrudApiController<SaleCustomerModel>
    {
        /// <summary>
        /// full_name is searchable because BuildData stores it as name plus family.
        /// </summary>
        protected override string[] SearchColumns => new[] { "full_name", "mobile", "national_code" };
        protected override bool ScopeToUser => true;

        protected override void ApplyFilters(SqlKata.Query query)
        {
            FilterByInt(query, "sale_id");
        }

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        [HttpPost, Route(""), ApiPermission("EstateSale")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("EstateSale")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}"), ApiPermission("EstateSale")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, SaleCustomerModel existing)
        {
            // Fields missing from the body fall back to the stored record on update. On create, a
            // missing sale_id becomes 0, which RequirePositive rejects.
            var saleId = (int?)input["sale_id"] ?? existing?.sale_id ?? 0;
            var name   = (string)input["name"]  ?? existing?.name;
            var family = (string)input["family"] ?? existing?.family;
            // The ownership lookup runs only when sale_id is positive, so a 0 gets one error, not
            // two.
            validator.RequirePositive("sale_id", saleId, "قرارداد");
            // A party can only be attached to a contract owned by the caller.
            if (saleId > 0 && new SaleModel().disableCacheConnection().Query()
                    .Where("id", saleId).Where("user_id", ApiAuth.UserId(Request)).FirstOrDefault<SaleModel>() == null)
                validator.Add("sale_id", "قرارداد یافت نشد");
            validator.RequireString("name", name, "نام");
            validator.RequireString("family", family, "نام خانوادگی");

            // user_id always comes from the caller. full_name is trimmed, so name "Ali" with no
            // family gives "Ali".
            return AutoData(input, existing, new Dictionary<string, object>
            {
                ["user_id"] = ApiAuth.UserId(Request),
                ["full_name"] = (name + " " + family).Trim()
            });
        }
    }
}
