/*
 * Maps contact groups and their members. A static group keeps its members as rows in
 * sms_group_members. A dynamic group stores only a source key and a JSON filter, and asks that
 * source for recipients on every call to recipients, so its list follows the source data.
 * saveMembers and deleteWithMembers select member rows by group_id, so the group's id must be set
 * first.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Notification.Classes;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.Notification.Model
{
    /// <summary>
    /// گروه مخاطبان. دستی: اعضا در جدول مستقل. پویا: شرط ذخیره و هر بار از منبع تازه می‌شود.
    /// </summary>
    public class SmsGroupModel : BaseModel
    {
        public const string TYPE_STATIC = "static";
        public const string TYPE_DYNAMIC = "dynamic";

        [IgnoreAttribute]
        public int id { get; set; }

        public string title { get; set; }
        public string type { get; set; }

        /// <summary>
        /// برای پویا: کلید منبع
        /// </summary>
        public string source_key { get; set; }

        /// <summary>
        /// برای پویا: فیلتر ذخیره‌شده به JSON
        /// </summary>
        public string filter_json { get; set; }

        public DateTime created_at { get; set; }

        [IgnoreAttribute]
        public string type_label => type == TYPE_DYNAMIC ? "پویا" : "دستی";

        public SmsGroupModel() { table = "sms_groups"; }

        /// <summary>
        /// مخاطبان گروه؛ برای پویا از منبع، برای دستی از جدول اعضا.
        /// </summary>
        public List<Recipient> recipients()
        {
            // Any type other than "dynamic", including null, is treated as static, consistent with
            // type_label.
            if (type == TYPE_DYNAMIC)
            {
                var source = RecipientSources.find(source_key);

                // If no source is found for source_key, the ?. and ?? yield an empty list rather
                // than an exception.
                return source?.Fetch(RecipientFilter.fromJson(filter_json)).ToList() ?? new();
            }

            return new SmsGroupMemberModel().Query()
                .Where("group_id", id)
                .Get<SmsGroupMemberModel>()
                .Select(m => new Recipient(m.source_key, m.source_id ?? 0, m.name, m.mobile))
                .ToList();
        }

        /// <summary>
        /// جایگزینی اعضای گروه دستی
        /// </summary>
        public void saveMembers(IEnumerable<Recipient> items)
        {
            // Replaces rather than merges. Every existing member row of this group is deleted,
            // then one row is inserted per item. An empty list therefore clears the group, and
            // duplicate items become separate rows.
            new SmsGroupMemberModel().Query().Where("group_id", id).Delete();

            foreach (var r in items)
            {
                new SmsGroupMemberModel
                {
                    group_id = id,
                    source_key = r.SourceKey,
                    source_id = r.SourceId,
                    name = r.Name,
                    mobile = r.Mobile
                }.save<SmsGroupMemberModel>();
            }
        }

        public void deleteWithMembers()
        {
            // Member rows are removed first, then the group row; with no foreign key, deleting
            // only the group would leave its member rows behind.
            new SmsGroupMemberModel().Query().Where("group_id", id).Delete();

            delete();
        }
    }

    /// <summary>
    /// One stored member of a static group, keeping the source it came from and a copy of its name
    /// and mobile.
    /// </summary>
    public class SmsGroupMemberModel : BaseModel
    {
        [IgnoreAttribute]
        public int id { get; set; }

        public int group_id { get; set; }
        public string source_key { get; set; }
        public int? source_id { get; set; }
        public string name { get; set; }
        public string mobile { get; set; }

        public SmsGroupMemberModel() { table = "sms_group_members"; }
    }
}
