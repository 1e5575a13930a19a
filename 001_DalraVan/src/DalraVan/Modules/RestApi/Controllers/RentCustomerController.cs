/*
 * Manages the people attached to a rent contract through the generic CRUD base, scoped to the
 * caller and filterable by rent_id. BuildData requires a contract the caller owns plus a name and
 * a family. It then lets AutoData map the rest, adding user_id and a computed full_name.
 */
using DalraVan.Modules.Estate.Model.Rent;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;
using SqlKata.Execution;
using System.Collections.Generic;
using System.Web.Http;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>اشخاص قرارداد اجاره</summary>
    [RoutePrefix("api/v1/rent-customers")]
    [ApiAuthorize]
    public class RentCustomerController : CrudApiController<RentCustomerModel>
    {
        protected override string[] SearchColumns => new[] { "full_name", "mobile", "national_code" };
        protected override bool ScopeToUser => true;
        protected override void ApplyFilters(SqlKata.Query query) => FilterByInt(query, "rent_id");

        [HttpGet, Route("")] public IHttpActionResult Index() => ListResult();
        [HttpGet, Route("{id:int}")] public IHttpActionResult Show(int id) => FindResult(id);
        [HttpPost, Route(""), ApiPermission("EstateRent")] public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);
        [HttpPut, Route("{id:int}"), ApiPermission("EstateRent")] public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);
        [HttpDelete, Route("{id:int}"), ApiPermission("EstateRent")] public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, RentCustomerModel existing)
        {
            // rent_id, name and family fall back to the stored row, so full_name is rebuilt from
            // current parts even when an update sends only one of them.
            int rentId = (int?)input["rent_id"] ?? existing?.rent_id ?? 0;
            string name = (string)input["name"] ?? existing?.name;
            string family = (string)input["family"] ?? existing?.family;

            validator.RequirePositive("rent_id", rentId, "قرارداد");
            if (rentId > 0)
            {
                // The contract must match both id and the caller's user_id, so another user's
                // contract gets the not-found error; the lookup is skipped when rentId is 0.
                RentModel rent = new RentModel()
                    .disableCacheConnection()
                    .Query()
                    .Where("id", rentId)
                    .Where("user_id", ApiAuth.UserId(Request))
                    .FirstOrDefault<RentModel>();
                if (rent == null)
                    validator.Add("rent_id", "قرارداد یافت نشد");
            }
            validator.RequireString("name", name, "نام");
            validator.RequireString("family", family, "نام خانوادگی");

            return AutoData(input, existing, new Dictionary<string, object>
            {
                ["user_id"] = ApiAuth.UserId(Request),
                ["full_name"] = (name + " " + family).Trim()
            });
        }
    }
}
