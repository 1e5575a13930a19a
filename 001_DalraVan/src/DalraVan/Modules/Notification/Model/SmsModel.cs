/*
 * Maps rows of the sms table, one per message, with an optional campaign link and recipient name,
 * and formats the date and status for display.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using SqlKata;
using SqlKata.Execution;
using System;

namespace DalraVan.Modules.Notification.Model
{
    public class SmsModel : BaseModel
    {
        [IgnoreAttribute]
        public int id { get; set; }
        /// <summary>
        /// Null when the message is not tied to any campaign.
        /// </summary>
        public int? campaign_id { get; set; }
        public string name { get; set; }
        public string mobile { get; set; }
        public string body { get; set; }
        public string error { get; set; }
        public int status { get; set; }
        public DateTime created_at { get; set; }

        [IgnoreAttribute]
        public string createdAtPersionStr =>
            Carbon.convertToPersionFormat(Carbon.Parse(created_at), "yyyy-MM-dd HH:mm:ss");

        /// <summary>
        /// Status 1 shows as sending and 2 as sent; every other value, including 0, shows as not
        /// sent.
        /// </summary>
        [IgnoreAttribute]
        public string status_label =>
            status == 1 ? "در حال ارسال" :
            status == 2 ? "ارسال شد" :
            "ارسال نشد";

        public SmsModel() { table = "sms"; }
    }
}
