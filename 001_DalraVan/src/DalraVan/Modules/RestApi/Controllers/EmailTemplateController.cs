using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using DalraVan.Modules.EmailTemplate.Classes;
using DalraVan.Modules.EmailTemplate.Model;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;
using SqlKata.Execution;

namespace DalraVan.Modules.RestApi.Controllers
{
    // ----------------------------------------------------------------
    // EmailTemplateController — قالب‌های متن قرارداد / پیام ملک.
    //
    // قالب‌ها به کاربر محدود نمی‌شوند: همهٔ کاربران همهٔ قالب‌ها را می‌بینند.
    // بندهای هر قالب در کنترلر جدا (EmailTemplateItemController).
    // ----------------------------------------------------------------
    // مسیرها (همه نیاز به تاکن):
    //   GET    /api/v1/email-templates            لیست (فیلتر ?type= rent/sale + جستجو + صفحه‌بندی)
    //   GET    /api/v1/email-templates/{id}       یک قالب
    //   GET    /api/v1/email-templates/{id}/vars  گروه‌های متغیر موجود در قالب
    //   POST   /api/v1/email-templates            ایجاد (نیاز به مجوز EmailTemplate)
    //   PUT    /api/v1/email-templates/{id}       ویرایش          (مجوز EmailTemplate)
    //   DELETE /api/v1/email-templates/{id}       حذف + حذف بندهایش (مجوز EmailTemplate)

    [RoutePrefix("api/v1/email-templates")]
    [ApiAuthorize]
    public class EmailTemplateController : CrudApiController<EmailTemplateModel>
    {
        /// <summary>
        /// Search also covers the type column, so a free-text "rent" matches templates by type as
        /// well as by name.
        /// </summary>
        protected override string[] SearchColumns => new[] { "name", "type" };

        // سراسری → ScopeToUser نمی‌خواد
        protected override bool ScopeToUser => false;

        protected override void ApplyFilters(SqlKata.Query query)
        {
            // دو نوع داریم: بیعانه اجاره (rent) / قرارداد خرید (sale).
            string type = QueryValue("type");
            // Any other value, empty included, is ignored and the list stays unfiltered instead of
            // coming back empty.
            if (type == "rent" || type == "sale") query.Where("type", type);
        }

        // ---- GET /email-templates ---------------------------------
        [HttpGet]
        [Route("")]
        public IHttpActionResult Index() => ListResult();

        // ---- GET /email-templates/{id} ----------------------------
        [HttpGet]
        [Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        // ---- GET /email-templates/{id}/vars -----------------------
        // گروه‌های متغیر قابل‌استفاده در متن قالب:
        // [ { "label": …, "order": 1, "items": [ {key,label,type} ] }, … ]
        [HttpGet]
        [Route("{id:int}/vars")]
        public IHttpActionResult Vars(int id)
        {
            // Uses the same lookup as Show, so an unknown id gives 404 before any rendering
            // happens.
            var template = FindScoped(id);
            if (template == null) return ApiNotFound();

            // render fills this collection in place. If it throws, the error is swallowed and
            // whatever groups were already added are returned, possibly none. The caller still
            // gets 200 with a partial or empty list.
            var groups = new System.Collections.ObjectModel.ObservableCollection<Estate.Classes.RentSaleGroupItem>();
            try { new SetTemplateData().render(groups, template, new List<Estate.Classes.RentSaleVarItem>()); }
            catch { }

            // Sorting here makes the response order follow each group's order value, whatever
            // order render added them in.
            var result = groups.OrderBy(g => g.order).Select(g => new
            {
                label = g.label,
                order = g.order,
                items = g.items.Select(v => new { key = v.key, label = v.label, type = v.type }),
            });
            return ApiOk(result);
        }

        // ---- POST /email-templates --------------------------------
        [HttpPost]
        [Route("")]
        [ApiPermission("EmailTemplate")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        // ---- PUT /email-templates/{id} ----------------------------
        [HttpPut]
        [Route("{id:int}")]
        [ApiPermission("EmailTemplate")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        // ---- DELETE /email-templates/{id} -------------------------
        // بندهای قالب هم حذف می‌شوند.
        [HttpDelete]
        [Route("{id:int}")]
        [ApiPermission("EmailTemplate")]
        public IHttpActionResult Destroy(int id)
        {
            var template = FindScoped(id);
            if (template == null) return ApiNotFound();

            // Items are deleted before the template row, and only after the template is found, so
            // a 404 leaves its items untouched.
            new EmailTemplateItemModel().disableCacheConnection().Query()
                .Where("email_template_id", id).Delete();
            return DeleteResult(id);
        }

        // ---------------- اعتبارسنجی و داده ----------------
        protected override object BuildData(JObject input, Validator validator, EmailTemplateModel existing)
        {
            // On update, an omitted name falls back to the stored one, so leaving name out passes
            // this check.
            validator.RequireString("name", (string)input["name"] ?? existing?.name, "نام");

            // user_id is taken from the token, not from the body. With ScopeToUser off, it records
            // who wrote the template but does not limit who can see or change it.
            var data = AutoData(input, existing, new Dictionary<string, object>
            {
                ["user_id"] = ApiAuth.UserId(Request),
            });

            return data;
        }
    }
}
