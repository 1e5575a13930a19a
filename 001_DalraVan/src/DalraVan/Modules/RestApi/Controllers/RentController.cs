/*
 * Handles rental contracts. List and delete go through the generic CRUD base, Show returns the
 * contract with its customers, reminder date and accounting flag, and each write needs its own
 * EstateRent permission. On save, BuildData checks the template, uuid uniqueness and reminder
 * date, lets AutoData map the body, and then ApplyVarFields derives address, area, end date and
 * amounts from the contract variables. AfterSave gets the saved item and the original body and
 * syncs the linked reminder and the commission accounting.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model.Rent;
using DalraVan.Modules.Reminder.Model;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace DalraVan.Modules.RestApi.Controllers
{
    /// <summary>قراردادهای اجاره</summary>
    [RoutePrefix("api/v1/rents")]
    [ApiAuthorize]
    public class RentController : CrudApiController<RentModel>
    {
        protected override string[] SearchColumns => new[] { "tenant_name", "estate_address" };
        protected override bool ScopeToUser => true;
        protected override void ApplyFilters(SqlKata.Query query) => FilterByInt(query, "estate_id");

        [HttpGet, Route("")]
        public IHttpActionResult Index() => ListResult();

        [HttpGet, Route("{id:int}")]
        public IHttpActionResult Show(int id)
        {
            RentModel item = FindScoped(id);
            if (item == null)
                return ApiNotFound("موردی یافت نشد");
            // Unlike FindResult, the payload bundles the contract with its customers, its reminder
            // date and whether accounting exists for this rent.
            return ApiOk(new
            {
                item = item,
                customers = item.customers(),
                reminder_date = ContractApiHelper.ReminderDate(item),
                has_accounting = ContractApiHelper.HasAccounting(item.id, "rent")
            }, "عملیات با موفقیت انجام شد");
        }

        [HttpPost, Route(""), ApiPermission("EstateRent.Create")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        [HttpPut, Route("{id:int}"), ApiPermission("EstateRent.Edit")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        [HttpDelete, Route("{id:int}"), ApiPermission("EstateRent.Delete")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        protected override object BuildData(JObject input, Validator validator, RentModel existing)
        {
            int templateId = (int?)input["template_id"] ?? existing?.template_id ?? 0;
            // uuid falls back to the stored value, so an update that omits it still checks
            // uniqueness against other rows.
            long? uuid = (long?)input["uuid"] ?? existing?.uuid;

            validator.RequirePositive("template_id", templateId, "قالب قرارداد");
            if (uuid.HasValue)
            {
                RentModel dup = new RentModel()
                    .disableCacheConnection()
                    .Query()
                    .Where("uuid", uuid)
                    .When(existing != null, q => q.Where("id", "<>", existing.id))
                    .FirstOrDefault<RentModel>();
                if (dup != null)
                    validator.Add("uuid", "شماره قرارداد از قبل موجود است");
            }
            // reminder_date is checked only when reminder_enabled is explicitly true; a missing or
            // false flag skips the check.
            if ((bool?)input["reminder_enabled"] == true)
            {
                string reminderDate = (string)input["reminder_date"];
                if (string.IsNullOrWhiteSpace(reminderDate) || !DateTime.TryParse(reminderDate, out _))
                    validator.Add("reminder_date", "تاریخ یادآوری خود را مشخص کنید");
            }

            var data = new Dictionary<string, object> { ["user_id"] = ApiAuth.UserId(Request) };
            if (existing == null)
                data["created_at"] = DateTime.Now;
            // AutoData gets user_id and, on create, created_at, and returns the dictionary that
            // ApplyVarFields extends.
            var result = AutoData(input, existing, data);

            ApplyVarFields(result, input, existing);
            return result;
        }

        private static void ApplyVarFields(Dictionary<string, object> data, JObject input, RentModel existing)
        {
            // created_at_persian is derived only when the map holds a DateTime created_at, as it
            // does on create.
            if (data.TryGetValue("created_at", out object created) && created is DateTime c)
                data["created_at_persian"] = Carbon.convertToPersionFormat(c, "yyyy-MM-dd HH:mm:ss");

            if (input["vars"] == null)
                return;
            // vars arrive as a string for ContractApiHelper to parse; if it is missing or yields
            // no items, the derived columns are left untouched.
            List<RentSaleVarItem> vars = ContractApiHelper.ParseVars((string)input["vars"]);
            if (vars.Count == 0)
                return;
            data["estate_address"] = ContractApiHelper.VarValue(vars, "ماده_2#ادرس");
            data["estate_area"] = ContractApiHelper.VarValue(vars, "ماده_2#مساحت_(متر)");
            {
                // A parsed date in year 1 counts as no end date and nulls both rent_date columns.
                DateTime rentToDate = Carbon.Parse(ContractApiHelper.VarValue(vars, "ماده_3#تاریخ_پایان#date"));
                if (rentToDate.Year != 1)
                {
                    data["rent_date"] = rentToDate;
                    data["rent_date_persian"] = Carbon.convertToPersionOnlyDate(rentToDate, "yyyy-MM-dd");
                }
                else
                {
                    data["rent_date"] = null;
                    data["rent_date_persian"] = null;
                }
            }
            {
                string raw = ContractApiHelper.VarValue(vars, "ماده_4#میزان_اجاره_بها_(ریال)#price");
                // The amount passes through convertToEnglishNumbers before double.TryParse so that
                // other digit forms parse; if it still fails, the column is left out rather than
                // zeroed.
                if (double.TryParse(CoreHelper.convertToEnglishNumbers(raw ?? ""), out double rent))
                    data["mortgagerent_rent_amount"] = rent;
            }
            {
                string raw = ContractApiHelper.VarValue(vars, "ماده_4#مبلغ _رهن_(ریال)#price");
                if (double.TryParse(CoreHelper.convertToEnglishNumbers(raw ?? ""), out double mortgage))
                    data["mortgagerent_mortgage_amount"] = mortgage;
            }
        }

        protected override void AfterSave(RentModel item, JObject input, bool isCreate)
        {
            int userId = ApiAuth.UserId(Request);
            // Tenant names prefer the body and fall back to the saved tenant_name; lessor names
            // have no stored fallback.
            string tenantNames = (string)input["tenant_names"] ?? item.tenant_name ?? "";
            string lessorNames = (string)input["lessor_names"] ?? "";
            ContractApiHelper.SyncReminder(item, input, userId, "یادآوری اجاره", "اجاره ملک ها",
                "اجاره خانوم/آقای: " + tenantNames);
            // Two commission entries, lessor and tenant, go out with the saved commission amounts
            // and the names resolved above.
            ContractApiHelper.SyncAccounting(item.id, "rent", input, userId, "درآمد کمسیون اجاره", new List<CommissionEntry>
            {
                new CommissionEntry { label = "کمیسیون موجر", amount = item.commission_lessor, names = lessorNames },
                new CommissionEntry { label = "کمیسیون مستاجر", amount = item.commission_tenant, names = tenantNames }
            });
        }
    }
}
