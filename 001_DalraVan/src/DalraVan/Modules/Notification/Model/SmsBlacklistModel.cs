/*
 * Maps rows of sms_blacklist, mobile numbers that must not receive messages, and loads them all as
 * one set for fast membership checks.
 */
using DalraVan.Modules.Core.Database;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.Notification.Model
{
    /// <summary>
    /// شماره‌هایی که باید به آن‌ها پیامک ارسال نشود (لغو اشتراک).
    /// </summary>
    public class SmsBlacklistModel : BaseModel
    {
        [IgnoreAttribute]
        public int id { get; set; }

        public string mobile { get; set; }

        public DateTime created_at { get; set; }

        public SmsBlacklistModel() { table = "sms_blacklist"; }

        /// <summary>
        /// Reads every row on each call. Duplicate rows collapse into one entry, and matching uses
        /// exact ordinal string comparison, so numbers must be stored in the same format they are
        /// checked in.
        /// </summary>
        public static HashSet<string> all()
        {
            return new HashSet<string>(new SmsBlacklistModel().Query().Get<SmsBlacklistModel>().Select(e => e.mobile));
        }
    }
}
