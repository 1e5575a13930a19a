using DalraVan.Modules.Core.Database;
using SqlKata;
using SqlKata.Execution;
using DalraVan.Modules.EmailTemplate.Classes;

namespace DalraVan.Modules.EmailTemplate.Model
{
    /// <summary>
    /// One clause of a template, tied to its template by email_template_id.
    /// </summary>
    public class EmailTemplateItemModel : BaseModel
    {
        /// <summary>
        /// Kept out of the written columns, like the computed members below.
        /// </summary>
        [IgnoreAttribute]
        public int id { get; set; }
        public int email_template_id { get; set; }
        /// <summary>
        /// Copied unchanged by cloneTemplate, so gaps or repeats in the numbering carry over to the
        /// copy.
        /// </summary>
        public int order { get; set; }
        public string name { get; set; }

        /* HTML */
        public string body { get; set; }

        /// <summary>
        /// کلید بند سیستمی (BandSystem.KEY_PARTIES_INFO). تهی = بند عادی.
        /// </summary>
        public string system_key { get; set; }

        /// <summary>
        /// آیا این بند سیستمی است.
        /// </summary>
        [IgnoreAttribute]
        public bool isSystem => !string.IsNullOrWhiteSpace(system_key);

        /// <summary>
        /// نام نوع بند برای نمایش در فهرست؛ خالی برای بند عادی.
        /// </summary>
        [IgnoreAttribute]
        public string system_label => BandSystem.label(system_key);

        public EmailTemplateItemModel()
        {
            this.table = "email_template_items";
        }
    }
}
