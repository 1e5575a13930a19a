/*
 * Serves property sale contracts under api/v1/sales with list, show, create, update and delete,
 * each write guarded by its own EstateSale permission. BuildData validates the template, the
 * contract number and the reminder date. It then passes the input to AutoData along with the
 * caller's user id, and fills in address, area and sale amount from the contract's template
 * variables. After a save, AfterSave syncs the reminder and the seller and buyer commission
 * entries. Show returns the sale with its customers, its reminder date and whether accounting
 * entries exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model.Sale;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using Newtonsoft.Json.Linq;
using SqlKata.Execution;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>قراردادهای فروش املاک (REST/v1) — قرارداد فروشنده+خریدار فقط همین API</summary>
    [RoutePrefix("api/v1/sales")]
    [ApiAuthorize]
    public class SaleController : CrudApiController<SaleModel>
    {
        protected override string[] SearchColumns => new[] { "buyer_name", "estate_address" };
        protected override bool ScopeToUser => true;

        protected override void ApplyFilters(SqlKata.Query query)
        {
            // An estate_id query value is passed to the base FilterByInt to narrow the list to one
            // property's sales.
            FilterByInt(query, "estate_id");
        }

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        // فروشنده/خریدار رکورد خودشان (sale_customers) از طریق sale_id گرفته می‌شوند
        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id)
        {
            var item = FindScoped(id);
            if (item == null) return ApiNotFound();
            // The response bundles the sale with its customer rows and with the reminder and
            // accounting state, looked up under the "sale" kind.
            return ApiOk(new
            {
                sale  = item,
                customers          = item.customers(),
                reminder_date   = ContractApiHelper.ReminderDate(item),
                has_accounting  = ContractApiHelper.HasAccounting(item.id, "sale")
            });
        }

        // template_id (الزامی) شناسهٔ قالب فروش — آدرس/متراژ بدون اجبار هستند
        [HttpPost, Route(""), ApiPermission("EstateSale.Create")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("EstateSale.Edit")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}"), ApiPermission("EstateSale.Delete")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, SaleModel existing)
        {
            // Input wins, then the stored value, then 0, so a create without template_id ends at 0
            // and fails RequirePositive.
            var templateId = (int?)input["template_id"] ?? existing?.template_id ?? 0;
            validator.RequirePositive("template_id", templateId, "قالب قرارداد");

            // The contract number must be unique; on update the record's own id is excluded, so
            // saving again with the same uuid is allowed.
            var uuid = (long?)input["uuid"] ?? existing?.uuid;
            if (uuid != null)
            {
                var exists = new SaleModel().disableCacheConnection().Query().Where("uuid", uuid)
                    .When(existing != null, q => q.Where("id", "<>", existing.id))
                    .FirstOrDefault<SaleModel>();
                if (exists != null) validator.Add("uuid", "شماره قرارداد از قبل موجود است");
            }

            // A reminder date is checked only when reminder_enabled is explicitly true, and it
            // must parse with DateTime.TryParse; a missing or false flag skips the check.
            if (((bool?)input["reminder_enabled"]) == true)
            {
                var remDate = (string)input["reminder_date"];
                if (string.IsNullOrWhiteSpace(remDate) || !DateTime.TryParse(remDate, out _))
                    validator.Add("reminder_date", "تاریخ یادآوری خود را مشخص کنید");
            }

            // The caller's id goes into user_id on every save, and created_at is added only when
            // creating.
            var extra = new Dictionary<string, object> {
                ["user_id"] = ApiAuth.UserId(Request)
            };
            if (existing == null) extra["created_at"] = DateTime.Now;

            var data = AutoData(input, existing, extra);
            ApplyVarFields(data, input);
            return data;
        }

        private static void ApplyVarFields(Dictionary<string, object> data, JObject input)
        {
            // created_at_persian is derived only when data holds created_at as a DateTime, which
            // on create is the DateTime.Now set in BuildData.
            if (data.TryGetValue("created_at", out var ca) && ca is DateTime ctime)
                data["created_at_persian"] = Modules.Core.Carbon.convertToPersionFormat(ctime, "yyyy-MM-dd HH:mm:ss");

            // Without vars, or when ParseVars yields nothing, address, area and amount stay as
            // AutoData produced them.
            if (input["vars"] == null) return;
            var vars = ContractApiHelper.ParseVars((string)input["vars"]);
            if (vars.Count == 0) return;

            data["estate_address"] = ContractApiHelper.VarValue(vars, "ماده_2#ادرس");
            data["estate_area"]    = ContractApiHelper.VarValue(vars, "ماده_2#مساحت_(مترمربع)");
            // sale_amount is set only when the price variable parses as a double after
            // convertToEnglishNumbers; a missing variable becomes "", fails the parse and leaves
            // sale_amount untouched.
            var salePrice          = ContractApiHelper.VarValue(vars, "ماده_3#ثمن_مورد_معامله_به_طور_مقطوع_(ریال)#price");
            if (double.TryParse(Modules.Core.Classes.CoreHelper.convertToEnglishNumbers(salePrice ?? ""), out var price))
                data["sale_amount"] = price;
        }

        protected override void AfterSave(SaleModel item, JObject input, bool isCreate)
        {
            var userId = ApiAuth.UserId(Request);
            // Buyer names fall back from buyer_names to the stored buyer_name and then to an empty
            // string; seller names have no stored fallback.
            var buyer  = (string)input["buyer_names"]  ?? item.buyer_name  ?? "";
            var seller = (string)input["seller_names"] ?? "";

            ContractApiHelper.SyncReminder(item, input, userId,
                "یادآوری فروش", "فروش ملک ها", "فروش خانوم/آقای: " + buyer);

            // Two commission entries are sent, seller then buyer, each carrying its amount from
            // the saved item and its names text.
            ContractApiHelper.SyncAccounting(item.id, "sale", input, userId, "درآمد کمسیون فروش", new List<CommissionEntry>
            {
                new CommissionEntry { label = "کمیسیون فروشنده", amount = item.commission_seller, names = seller },
                new CommissionEntry { label = "کمیسیون خریدار", amount = item.commission_buyer,  names = buyer  }
            });
        }
    }
}
