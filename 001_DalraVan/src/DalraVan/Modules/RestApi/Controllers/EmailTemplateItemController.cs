/*
 * Serves list, read, create, update and delete routes for the items of a contract text template by
 * filling in the hooks of the generic CrudApiController base. Listing narrows to one template
 * through the email_template_id query value and returns items in ascending order, while every
 * write needs the EmailTemplate permission. BuildData checks the owning template and the name,
 * falling back to the stored record on updates. A new item sent without an order is placed after
 * the template's current last item.
 */
using System.Linq;
using System.Web.Http;
using DalraVan.Modules.EmailTemplate.Model;
using DalraVan.Modules.RestApi.Auth;
using DalraVan.Modules.RestApi.Core;
using Newtonsoft.Json.Linq;
using SqlKata.Execution;

namespace DalraVan.Modules.RestApi.Controllers
{
    // ----------------------------------------------------------------
    // EmailTemplateItemController — بندهای یک قالب متن قرارداد.
    //
    // فیلد قالب: email_template_id ؛ ترتیب: order.
    // ----------------------------------------------------------------
    // مسیرها (همه نیاز به تاکن):
    //   GET    /api/v1/email-template-items?email_template_id=  لیست بندهای یک قالب
    //   GET    /api/v1/email-template-items/{id}
    //   POST   /api/v1/email-template-items                     ایجاد (نیاز به مجوز EmailTemplate)
    //   PUT    /api/v1/email-template-items/{id}                ویرایش (مجوز EmailTemplate)
    //   DELETE /api/v1/email-template-items/{id}                حذف   (مجوز EmailTemplate)

    [RoutePrefix("api/v1/email-template-items")]
    [ApiAuthorize]
    public class EmailTemplateItemController : CrudApiController<EmailTemplateItemModel>
    {
        protected override string[] SearchColumns => new[] { "name" };
        /// <summary>
        /// The list is sorted by the order column, so items come back in their sequence within the
        /// template.
        /// </summary>
        protected override string OrderColumn => "order";   // ستون ترتیب
        protected override bool OrderDesc => false;          // صعودی

        /// <summary>
        /// Restricts the list to the template given as ?email_template_id= through the base helper.
        /// </summary>
        protected override void ApplyFilters(SqlKata.Query query) => FilterByInt(query, "email_template_id");

        // ---- GET /email-template-items ----------------------------
        [HttpGet]
        [Route("")]
        public IHttpActionResult Index() => ListResult();

        // ---- GET /email-template-items/{id} -----------------------
        [HttpGet]
        [Route("{id:int}")]
        public IHttpActionResult Show(int id) => FindResult(id);

        // ---- POST /email-template-items ---------------------------
        [HttpPost]
        [Route("")]
        [ApiPermission("EmailTemplate")]
        public IHttpActionResult Store([FromBody] JObject body) => CreateResult(body);

        // ---- PUT /email-template-items/{id} -----------------------
        [HttpPut]
        [Route("{id:int}")]
        [ApiPermission("EmailTemplate")]
        public IHttpActionResult Update(int id, [FromBody] JObject body) => UpdateResult(id, body);

        // ---- DELETE /email-template-items/{id} --------------------
        [HttpDelete]
        [Route("{id:int}")]
        [ApiPermission("EmailTemplate")]
        public IHttpActionResult Destroy(int id) => DeleteResult(id);

        // ---------------- اعتبارسنجی و داده ----------------
        protected override object BuildData(JObject input, Validator validator, EmailTemplateItemModel existing)
        {
            // On update, a missing field falls back to the stored value; on create without it the
            // id becomes 0, which the positive check below then sees.
            int emailTemplateId = (int?)input["email_template_id"] ?? existing?.email_template_id ?? 0;
            validator.RequirePositive("email_template_id", emailTemplateId, "قالب قرارداد");
            validator.RequireString("name", (string)input["name"] ?? existing?.name, "نام بند");

            // The returned map is indexed by column name, which the order assignment below relies
            // on.
            var data = AutoData(input, existing);

            // ترتیب خودکار: بند جدید آخرِ قالب.
            if (existing == null && input["order"] == null)
            {
                // Example: if the template's items hold orders 1, 2 and 5, Max returns 5 and the
                // new item gets 6; with no items Max gives null, so the first item gets 1.
                int lastOrder = new EmailTemplateItemModel().disableCacheConnection().Query()
                    .Where("email_template_id", emailTemplateId).Max<int?>("order") ?? 0;
                // Applies only on create when the caller sent no order; an explicit order or an
                // update keeps what AutoData produced.
                data["order"] = lastOrder + 1;
            }

            return data;
        }
    }
}
