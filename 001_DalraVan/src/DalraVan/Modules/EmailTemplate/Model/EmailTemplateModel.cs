using DalraVan.Modules.Core.Database;
using SqlKata;
using SqlKata.Execution;
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.EmailTemplate.Model
{
    public class EmailTemplateModel : BaseModel
    {
        [IgnoreAttribute]
        public int id { get; set; }

        /// <summary>
        /// کاربری که این قالب را ساخته.
        /// </summary>
        public int user_id { get; set; }
        /// <summary>
        /// A copy is always inserted with false here, whatever the source holds.
        /// </summary>
        public bool is_default { get; set; }
        public string name { get; set; }
        /* HTML */
        public string body { get; set; }
        public string type { get; set; }

        /// <summary>
        /// قلم پیش‌فرض برای قالب‌هایی که قلم ندارند.
        /// </summary>
        public const string DEFAULT_FONT = "Vazirmatnfa";
        /// <summary>
        /// May be null or blank on older rows; read it through fontOrDefault. cloneTemplate copies
        /// the raw value, so a blank font stays blank in the copy.
        /// </summary>
        public string font { get; set; }

        /// <summary>
        /// قلم مؤثر قالب؛ برای قالب‌های قدیمی بدون قلم، قلم پیش‌فرض.
        /// </summary>
        public string fontOrDefault() => string.IsNullOrWhiteSpace(font) ? DEFAULT_FONT : font;


        public EmailTemplateModel()
        {
            this.table = "email_templates";
        }

        public IEnumerable<EmailTemplateItemModel> items()
        {
            return hasMany<EmailTemplateItemModel>(id, "email_template_id");
        }

        /// <summary>
        /// رونوشت کامل این قالب به‌عنوان یک قالب تازه و مستقل: متن، قلم و تمام
        /// بندها (ترتیب و نوع بند حفظ می‌شود).
        /// </summary>
        public EmailTemplateModel cloneTemplate(string newName = null)
        {
            // The new template row is inserted first because its id is needed to link the copied
            // clauses. A null or whitespace newName falls back to cloneName(). The owner becomes
            // the current user, not the source template's user_id.
            var clone = new EmailTemplateModel()
                .InsertGet<EmailTemplateModel>(new
                {
                    user_id = global::Modules.Login.Auth.userId,
                    is_default = false,
                    name = string.IsNullOrWhiteSpace(newName) ? cloneName() : newName,
                    body,
                    type,
                    font
                });

            // If the insert gives no row or id 0, nothing else is written and the caller gets
            // null.
            if (clone == null || clone.id == 0)
                return null;

            // Each clause becomes a new row under the copy, with its own id. system_key is kept,
            // so a template with one parties clause still has exactly one.
            foreach (var band in items())
            {
                new EmailTemplateItemModel().Insert(new
                {
                    email_template_id = clone.id,
                    order = band.order,
                    name = band.name,
                    body = band.body,
                    system_key = band.system_key
                });
            }

            return clone;
        }

        /// <summary>
        /// نام پیشنهادی برای رونوشت یک قالب: نام اصلی + «(کپی)» و در صورت
        /// تداخل با قالبی موجود، عدد توالی.
        /// </summary>
        public string cloneName()
        {
            string baseName = name + " (کپی)";
            string candidate = baseName;
            // Numbering starts at 2. For "X" the tries are "X (کپی)", then "X (کپی) 2", "X (کپی)
            // 3". Names are checked against all templates, not only the current user's, with one
            // query per try.
            int n = 2;
            while (new EmailTemplateModel().Query()
                .Where("name", candidate).Exists())
            {
                candidate = baseName + " " + n;
                n++;
            }
            return candidate;
        }
    }
}
