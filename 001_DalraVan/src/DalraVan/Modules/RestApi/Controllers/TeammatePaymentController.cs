/*
 * Records payments to teammates under api/v1/teammate-payments, mirroring the income controller:
 * it uses the same Teammate permission on writes, description search, a teammate_id filter and the
 * per-user option. BuildData requires a positive teammate id before AutoData builds the row with
 * the caller's user id.
 */
using System.Collections.Generic;
using System.Web.Http;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using global::Modules.TeammatePayment.Model;
using Newtonsoft.Json.Linq;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>پرداخت به همکار (REST/v1)</summary>
    [RoutePrefix("api/v1/teammate-payments")]
    [ApiAuthorize]
    public class TeammatePaymentController : CrudApiController<TeammatePaymentModel>
    {
        protected override string[] SearchColumns => new[] { "description" };
        protected override bool ScopeToUser => true;

        protected override void ApplyFilters(SqlKata.Query query)
        {
            // A teammate_id query value is handed to the base FilterByInt, so one teammate's
            // payments can be listed.
            FilterByInt(query, "teammate_id");
        }

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        [HttpPost, Route(""), ApiPermission("Teammate")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("Teammate")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}"), ApiPermission("Teammate")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, TeammatePaymentModel existing)
        {
            // The teammate comes from the body, else from the stored payment, else 0; that last
            // case fails RequirePositive, so a new payment must name a teammate.
            var teammateId = (int?)input["teammate_id"] ?? existing?.teammate_id ?? 0;
            validator.RequirePositive("teammate_id", teammateId, "همکار");

            // Remaining fields come from AutoData, with user_id always taken from the
            // authenticated request.
            return AutoData(input, existing, new Dictionary<string, object> { ["user_id"] = ApiAuth.UserId(Request) });
        }
    }
}
