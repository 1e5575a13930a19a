/*
 * Shared helpers for contract endpoints read contract variables from JSON and keep a reminder and
 * accounting income rows in step with a saved record. Reminders are tied to the record by table
 * name and id, accounting rows by morph type and id. Categories are looked up, or created on first
 * use. SyncReminder and SyncAccounting act only when the body carries their enabled flags, and
 * every query disables the cache connection.
 */
using DalraVan.Modules.Accounting.Model;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Reminder.Model;
using global::Modules.BankAccount.Model;
using Newtonsoft.Json.Linq;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace DalraVan.Modules.RestApi.Core
{
    /// <summary>یک ردیف پورسانت/هزینه قرارداد</summary>
    public class CommissionEntry
    {
        /// <summary>
        /// Title of the row; it becomes the start of the accounting item name.
        /// </summary>
        public string label;
        /// <summary>
        /// Rows with amount 0 are not recorded.
        /// </summary>
        public double amount;
        /// <summary>
        /// Optional; when non-empty it is appended in parentheses after the label.
        /// </summary>
        public string names;
    }

    /// <summary>
    /// کمک‌های مشترک API برای آنچه در وب/انجمن با ثبت قرارداد همراه است:
    /// پورسانت، یادآور سررسید و سند حسابداری.
    /// </summary>
    public static class ContractApiHelper
    {
        // ───────────────────── متغیرهای قرارداد (var_name) ─────────────────────

        public static List<RentSaleVarItem> ParseVars(string json)
        {
            // Null or empty JSON gives an empty list instead of an error.
            if (string.IsNullOrEmpty(json)) return new List<RentSaleVarItem>();
            // Malformed JSON is swallowed and also gives an empty list.
            try
            {
                return JsonSerializer.Deserialize<List<RentSaleVarItem>>(json) ?? new List<RentSaleVarItem>();
            }
            catch { return new List<RentSaleVarItem>(); }
        }

        public static string VarValue(List<RentSaleVarItem> vars, string key)
        {
            // Returns the value of the first item with this key, or null when no item matches.
            return vars.Where(i => i.key == key).Select(i => i.value).FirstOrDefault();
        }

        // ───────────────────── یادآور ─────────────────────

        public static DateTime? ReminderDate(BaseModel item)
        {
            // Finds the reminder by the record's table name and id.
            var r = new Modules.Reminder.Model.ReminderModel().disableCacheConnection().Query()
                .Where("table_name", item.table)
                .Where("table_id", item.getId())
                .FirstOrDefault<DalraVan.Modules.Reminder.Model.ReminderModel>();
            // Null when the record has no reminder.
            return r?.end_date;
        }

        // ───────────────────── حسابداری ─────────────────────

        public static bool HasAccounting(int morphId, string morphType)
        {
            // Counts the accounting items already linked to this morph id and type.
            long c = new AccountingItemModel().disableCacheConnection().Query()
                .Where("morph_id", morphId)
                .Where("morph_type", morphType)
                .Count<long>();
            return c > 0;
        }

        // ───────────────────── همگام‌سازی ─────────────────────

        /// <summary>
        /// اگر reminder_enabled=true باشد یادآور می‌سازد/به‌روز می‌کند؛
        /// اگر false باشد یادآور حذف می‌شود و اگر مقدار نداشته باشد کاری انجام نمی‌شود.
        /// </summary>
        public static void SyncReminder(BaseModel item, JObject input, int userId,
            string title, string catName, string description)
        {
            // The cast gives null when the key is absent or holds JSON null, and then nothing is
            // changed.
            bool? enabled = (bool?)input["reminder_enabled"];
            if (!enabled.HasValue) return;

            if (!enabled.Value)
            {
                // Removes every reminder linked to this record, not just the first.
                new Modules.Reminder.Model.ReminderModel().disableCacheConnection().Query()
                    .Where("table_name", item.table)
                    .Where("table_id", item.getId())
                    .Delete();
                return;
            }

            string dateText = (string)input["reminder_date"];
            // A missing or unparsable date returns without touching any existing reminder.
            if (string.IsNullOrWhiteSpace(dateText) || !DateTime.TryParse(dateText, out var dt))
            {
                return;
            }
            // The reminder category is keyed by table name and created on first use.
            int catId = EnsureReminderCat(item.table, catName, userId);

            var data = new
            {
                user_id = userId,
                cat_id = catId.ToString(),
                type = ReminderModel.TYPE_ONE,
                title = title,
                description = description,
                start_date = (string)null,
                end_date = Carbon.convertObjectStr(dt, "yyyy-MM-dd HH:mm:ss"),
                repeat_date = (DateTime?)null,
                status = true,
                table_name = item.table,
                table_id = item.getId(),
            };

            // Insert if no reminder exists for the record, otherwise overwrite the first match
            // with the new fields.
            var existing = new Modules.Reminder.Model.ReminderModel().disableCacheConnection().Query()
                .Where("table_name", item.table)
                .Where("table_id", item.getId())
                .FirstOrDefault<ReminderModel>();

            var entry = new ReminderModel();
            if (existing == null)
            {
                entry.disableCacheConnection().Insert(data);
            }
            else
            {
                new ReminderModel().disableCacheConnection().Query()
                    .Where("id", existing.id)
                    .Update(data);
            }
        }

        /// <summary>
        /// اگر account_enabled=true باشد و برای این رکورد سندی ثبت نشده باشد،
        /// هر ردیف پورسانت/هزینه غیرصفر (label و نام اشخاص) به‌صورت جداگانه ثبت می‌شود.
        /// </summary>
        public static void SyncAccounting(int morphId, string morphType, JObject input,
            int userId, string catName, List<CommissionEntry> entries)
        {
            // A missing flag, or one that is false or null, records nothing.
            if (input["account_enabled"] == null) return;
            if ((bool?)input["account_enabled"] != true) return;
            // Once any row exists for this morph, later saves add nothing, so changed amounts are
            // not posted again.
            if (HasAccounting(morphId, morphType)) return;

            // Uses the first bank account the query returns; with no accounts, nothing is
            // recorded.
            var bank = new BankAccountModel().disableCacheConnection().Query().FirstOrDefault<BankAccountModel>();
            if (bank == null) return;

            int catId = EnsureAccountingCat(catName, userId);
            foreach (var entry in entries)
            {
                // Zero-amount rows are skipped; each other row becomes its own income entry, e.g.
                // label "Commission" with names "A, B" gives name "Commission (A, B)".
                if (entry.amount == 0) continue;
                new AccountingItemModel().disableCacheConnection().Insert(new
                {
                    user_id = userId,
                    cat_id = catId,
                    account_id = bank.id,
                    name = entry.label + (string.IsNullOrEmpty(entry.names) ? "" : " (" + entry.names + ")"),
                    qty = 1,
                    amount = entry.amount,
                    final_amount = entry.amount,
                    pay_type = "cash",
                    type_accounting = "in",
                    date = Carbon.Now(),
                    description = "ثبت سیستمی",
                    morph_type = morphType,
                    morph_id = morphId,
                });
            }
        }

        // ───────────────────── helperها ─────────────────────

        private static int EnsureReminderCat(string tableName, string catName, int userId)
        {
            // Only a default category (is_default not 0) whose key matches the table name is
            // reused.
            var cat = new ReminderCat().disableCacheConnection().Query()
                .Where("key", tableName)
                .Where("is_default", "!=", 0)
                .FirstOrDefault<ReminderCat>();
            if (cat != null) return cat.id;
            var newCat = new ReminderCat().disableCacheConnection().InsertGet<ReminderCat>(new
            {
                user_id = userId,
                key = tableName,
                title = catName,
                is_default = true,
            });
            return newCat.id;
        }

        /// <summary>
        /// The accounting category is matched by name alone, whichever user created it.
        /// </summary>
        private static int EnsureAccountingCat(string name, int userId)
        {
            var cat = new AccountingCatModel().disableCacheConnection().Query()
                .Where("name", name)
                .FirstOrDefault<AccountingCatModel>();
            if (cat != null) return cat.id;
            var newCat = new AccountingCatModel().disableCacheConnection().InsertGet<AccountingCatModel>(new
            {
                user_id = userId,
                name = name,
            });
            return newCat.id;
        }
    }
}
