/*
 * Keeps the search-form values as one JSON string under a fixed local setting key. load returns a
 * default object when the stored value is blank, decodes to null or throws. It sets has_data only
 * after a successful decode. save serializes the whole object, including price. remove blanks the
 * key, so the next load falls back to defaults. Errors in all three are logged rather than thrown.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Setting.Model;
using System;

namespace DalraVan.Modules.EstateSubscription.Model
{
    public class DivarSearchSettingModel
    {
        public const string settingKey = "divar_search_form";

        public string request_type { get; set; } = "";
        public string request_type2 { get; set; } = "";
        public int? estate_type_estate_id { get; set; }
        public int? estate_total_area_type_id { get; set; }

        public double estate_estate_area { get; set; } = 0;
        public double estate_foundation { get; set; } = 0;
        public int estate_all_floors { get; set; } = 0;
        public int estate_number_unit_per_floor { get; set; } = 0;
        public int estate_number_sleeps { get; set; } = 0;
        public int estate_floor { get; set; } = 0;
        public int? estate_state_id { get; set; }
        public int? estate_city_id { get; set; }
        public int? estate_zone_id { get; set; }

        /// <summary>
        /// New forms start active with a limit of 100 results.
        /// </summary>
        public bool divar_status { get; set; } = true;
        public int divar_limit { get; set; } = 100;
        public bool form_hidden { get; set; } = false;

        public DivarPriceFilterModel price { get; set; } = new DivarPriceFilterModel();

        /// <summary>
        /// False on every default returned by load; set true only when stored JSON decoded to an
        /// object.
        /// </summary>
        public bool has_data { get; set; } = false;
        public static DivarSearchSettingModel load()
        {
            try
            {
                var setting = SettingLocalModel.get(settingKey);
                // Also covers the empty string that remove writes.
                if (string.IsNullOrWhiteSpace(setting))
                {
                    return new DivarSearchSettingModel();
                }
                var item = CoreHelper.jsonDecode<DivarSearchSettingModel>(setting);
                if (item == null)
                {
                    return new DivarSearchSettingModel();
                }
                item.has_data = true;
                return item;
            }
            catch (Exception ex)
            {
                BugReport.LogError(ex);
            }
            // Reached only when an exception was caught above.
            return new DivarSearchSettingModel();
        }

        public void save()
        {
            try
            {
                SettingLocalModel.set(settingKey, CoreHelper.jsonEncode(this));
            }
            catch (Exception ex)
            {
                BugReport.LogError(ex);
            }
        }

        public static void remove()
        {
            try
            {
                // Writes an empty string rather than deleting the key; load treats it as no saved
                // data.
                SettingLocalModel.set(settingKey, "");
            }
            catch (Exception ex)
            {
                BugReport.LogError(ex);
            }
        }
    }

}
