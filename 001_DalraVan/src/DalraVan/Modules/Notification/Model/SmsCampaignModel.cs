/*
 * Maps sms_campaigns rows: a bulk send with its body, its recipient list kept as JSON text, a
 * status code and sent/failed counters, plus display helpers for dates and status. setRecipients
 * and recipients convert the list to and from recipients_json, and setRecipients also updates
 * total.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Notification.Classes;
using SqlKata;
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace DalraVan.Modules.Notification.Model
{
    /// <summary>
    /// یک ارسال گروهی (دستی یا خودکار) با پیشرفت و تعداد موفق/ناموفق.
    /// </summary>
    public class SmsCampaignModel : BaseModel
    {
        /// <summary>
        /// These are stored in the status column as plain integers; status_label and can_cancel map
        /// them, and any other number displays as "-".
        /// </summary>
        public const int STATUS_SCHEDULED = 1; // زمان‌بندی شده
        public const int STATUS_SENDING = 2;   // در حال ارسال
        public const int STATUS_DONE = 3;      // ارسال شد
        public const int STATUS_CANCELED = 4;  // لغو شد

        [IgnoreAttribute]
        public int id { get; set; }

        public string title { get; set; }
        public string body { get; set; }
        public string recipients_json { get; set; }

        public int status { get; set; }

        public int total { get; set; } = 0;
        public int sent { get; set; } = 0;
        public int failed { get; set; } = 0;

        public DateTime? scheduled_at { get; set; }
        public DateTime created_at { get; set; }

        [IgnoreAttribute]
        public string createdAtPersionStr =>
            Carbon.convertToPersionFormat(created_at, "yyyy-MM-dd HH:mm:ss");

        [IgnoreAttribute]
        public string scheduledAtPersionStr =>
            scheduled_at == null ? "-" : Carbon.convertToPersionFormat(scheduled_at.Value, "yyyy-MM-dd HH:mm");

        [IgnoreAttribute]
        public string status_label =>
            status switch
            {
                STATUS_SCHEDULED => "زمان‌بندی شده",
                STATUS_SENDING => "در حال ارسال",
                STATUS_DONE => "ارسال شد",
                STATUS_CANCELED => "لغو شد",
                _ => "-"
            };

        /// <summary>
        /// Only a campaign still in the scheduled state can be canceled; for sending, done or
        /// canceled campaigns this is false.
        /// </summary>
        [IgnoreAttribute]
        public bool can_cancel => status == STATUS_SCHEDULED;

        /// <summary>
        /// Null or empty JSON yields an empty list instead of a deserializer error, while malformed
        /// JSON still throws JsonException.
        /// </summary>
        public List<Recipient> recipients()
        {
            if (string.IsNullOrEmpty(recipients_json)) return new();

            return JsonSerializer.Deserialize<List<Recipient>>(recipients_json);
        }

        /// <summary>
        /// Keeps total equal to the stored list's count, so 250 recipients give total 250; sent and
        /// failed are left unchanged.
        /// </summary>
        public void setRecipients(List<Recipient> items)
        {
            recipients_json = JsonSerializer.Serialize(items);
            total = items.Count;
        }

        public SmsCampaignModel()
        {
            table = "sms_campaigns";
        }
    }
}
