/*
 * Decides which columns the customer request list shows and stores that choice in a local setting
 * as a comma-joined list of keys. visibleKeys reads the setting once and keeps the result in a
 * static cache. When nothing has been saved yet, it falls back to the fields left in the default
 * set. itemsWithState and visibleMap both build on that set. save writes the checked keys back and
 * replaces the cache, so later reads see the new choice without reading the setting again.
 */
using DalraVan.Modules.Estate.Classes;
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.CustomerCommunication.Classes
{
    /// <summary>
    /// The fields shown on each row of the customer request list; the same rules as
    /// EstateGridFields, under its own local setting.
    /// </summary>
    public class CustomerCommunicationGridFields
    {
        public const string SETTING_KEY = "customer_communication_grid_fields";

        /// <summary>
        /// Shared by every caller in the process; null until visibleKeys or save fills it, after
        /// which the setting is not read again.
        /// </summary>
        protected static HashSet<string> cache = null;

        /// <summary>
        /// Builds new EstateGridField objects on each call, so callers can set isChecked on them
        /// without affecting other lists; the order here is the order offered to the user, and
        /// entries with isDefault = false are left out of the default set.
        /// </summary>
        public static List<EstateGridField> items()
        {
            return new List<EstateGridField> {
                new EstateGridField { key = "request_type", label = "نوع درخواست" },
                new EstateGridField { key = "budget", label = "بودجه" },
                new EstateGridField { key = "rent", label = "مبلغ اجاره" },
                new EstateGridField { key = "estate_city_id", label = "شهر" },
                new EstateGridField { key = "estate_estate_area", label = "متراژ", isDefault = false },
                new EstateGridField { key = "estate_number_sleeps", label = "تعداد خواب", isDefault = false },
                new EstateGridField { key = "description", label = "توضیحات", isDefault = false },
                new EstateGridField { key = "user_id", label = "کارشناس" },
                new EstateGridField { key = "created_at", label = "تاریخ ایجاد", isDefault = false },
                new EstateGridField { key = "divar_count", label = "تعداد فایل های دیوار" },
            };
        }

        public static List<EstateGridField> itemsWithState()
        {
            var visible = visibleKeys();
            var items = CustomerCommunicationGridFields.items();

            foreach (var item in items)
            {
                // Saved keys that match no entry in items are simply never matched here, so stale
                // keys do no harm.
                item.isChecked = visible.Contains(item.key);
            }

            return items;
        }

        /// <summary>
        /// Every field key mapped to whether it is shown; a new map on each call.
        /// </summary>
        public static Dictionary<string, bool> visibleMap()
        {
            var visible = visibleKeys();
            // ToDictionary would throw on a duplicate key, so every key in items must stay unique.
            return items().ToDictionary(q => q.key, q => visible.Contains(q.key));
        }

        public static HashSet<string> visibleKeys()
        {
            if (cache != null) return cache;

            // A null result means the choice was never saved; an empty string is different and
            // yields an empty set, so every column is hidden.
            string saved = Setting.Model.SettingLocalModel.get(SETTING_KEY, null);
            if (saved == null)
                return cache = new HashSet<string>(items().Where(q => q.isDefault).Select(q => q.key));

            // For example, a saved value "budget, rent,," splits into "budget", " rent", "" and
            // "", trims to "budget" and "rent", and drops the blanks.
            var keys = saved.Split(',').Select(q => q.Trim()).Where(q => q != "");
            return cache = new HashSet<string>(keys);
        }

        public static void save(IEnumerable<EstateGridField> list)
        {
            // Only checked items are kept, in the order of the given list, and that order is the
            // order of the saved string.
            var keys = list.Where(q => q.isChecked).Select(q => q.key).ToList();
            Setting.Model.SettingLocalModel.set(SETTING_KEY, string.Join(",", keys));
            // Replaces the cache with exactly what was written, so visibleKeys agrees with the
            // setting without rereading it.
            cache = new HashSet<string>(keys);
        }
    }
}
