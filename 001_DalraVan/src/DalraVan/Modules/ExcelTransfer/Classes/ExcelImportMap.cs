/*
 * Describes how the columns of an imported spreadsheet map to catalog field keys, and keeps the
 * set of such maps as one JSON value in a local setting. ExcelImportMap holds a dictionary from
 * normalized column title to field key, plus header row, sheet-name and row-filter options;
 * setField and fieldOf normalize titles the same way, so their lookups agree. ExcelImportMapStore
 * merges four maps rebuilt in code with the stored ones: a stored map with a built-in key replaces
 * that built-in, and other stored maps are appended. ExcelImportOptions, ExcelImportResult and
 * ExcelPreviewRow carry the inputs, counters and preview rows of an import.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Setting.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.ExcelTransfer.Classes {
    public class ExcelImportMap {
        public string key { get; set; }
        public string name { get; set; }
        /// <summary>
        /// A new map targets the property catalog and treats row 1 as the header unless these are
        /// set.
        /// </summary>
        public string target { get; set; } = "estate";
        public bool builtin { get; set; }
        public int header_row { get; set; } = 1;

        // ستون نوع معامله در فرم زونکن از «نام شیت» گرفته می شود
        public bool sheet_name_as_type { get; set; }

        // به ازای هر ستون فایل (عنوان نرمال شده) => کلید فیلد
        public Dictionary<string, string> columns { get; set; } = new Dictionary<string, string>();

        // فیلتر ردیف (مثال فایل زونکن: فقط ردیف های متقاضی)
        public string filter_column { get; set; }
        /// <summary>
        /// Tokens are separated by an ASCII or an Arabic comma; acceptRow keeps a row whose filter
        /// cell contains any of them.
        /// </summary>
        public string filter_values { get; set; }
        /// <summary>
        /// Inverts the match, so rows containing a listed value are dropped instead of kept.
        /// </summary>
        public bool filter_exclude { get; set; }

        public bool create_missing_items { get; set; } = true;
        public bool update_existing { get; set; } = true;

        public string title {
            // Built-in maps get a fixed suffix after their name for display; user maps show the
            // bare name.
            get { return builtin ? name + " (پیشفرض)" : name; }
        }

        /// <summary>
        /// Columns are copied into a new dictionary, so editing the copy's mappings leaves the
        /// original untouched; a null dictionary becomes an empty one.
        /// </summary>
        public ExcelImportMap copy() {
            return new ExcelImportMap {
                key = key,
                name = name,
                target = target,
                builtin = builtin,
                header_row = header_row,
                sheet_name_as_type = sheet_name_as_type,
                create_missing_items = create_missing_items,
                update_existing = update_existing,
                filter_column = filter_column,
                filter_values = filter_values,
                filter_exclude = filter_exclude,
                columns = columns == null
                    ? new Dictionary<string, string>()
                    : columns.ToDictionary(q => q.Key, q => q.Value)
            };
        }

        public bool acceptRow(string filterValue) {

            // With no filter column or no filter values, every row passes, whatever filter_exclude
            // says.
            if (string.IsNullOrWhiteSpace(filter_column) || string.IsNullOrWhiteSpace(filter_values)) return true;

            string value = ExcelValue.normalize(filterValue);

            // Matching is substring containment of normalized text, not equality: with
            // filter_values "متقاضی", a cell holding that word plus other text still matches.
            // Tokens that normalize to empty are dropped, so a value made only of commas matches
            // nothing and rejects every row unless filter_exclude is set.
            bool match = filter_values.Split(new char[] { ',', '،' }).Select(q => ExcelValue.normalize(q)).Where(q => q.Length > 0).Any(q => value.Contains(q));

            return filter_exclude ? !match : match;
        }

        /// <summary>
        /// Returns "" rather than null when the title normalizes to empty, when the map has no
        /// columns, or when the title is unmapped.
        /// </summary>
        public string fieldOf(string columnTitle) {
            string label = ExcelValue.normalize(columnTitle);
            if (label.Length == 0 || columns == null) return "";
            string key;
            return columns.TryGetValue(label, out key) ? key : "";
        }

        /// <summary>
        /// Each normalized title holds one key while several titles may share a key: calling again
        /// with the same title overwrites, and an empty key removes the mapping.
        /// </summary>
        public void setField(string columnTitle, string fieldKey) {
            string label = ExcelValue.normalize(columnTitle);
            if (label.Length == 0) return;
            if (columns == null) columns = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(fieldKey)) columns.Remove(label); else columns[label] = fieldKey;
        }

        public int mappedCount {
            // Counts only non-empty keys; setField never stores one, but a map decoded from JSON
            // may hold one.
            get { return columns == null ? 0 : columns.Count(q => !string.IsNullOrEmpty(q.Value)); }
        }
    }

    /// <summary>
    /// Only saved maps go into the setting; built-ins are rebuilt from code and appear in the
    /// setting only when a map is saved under their key.
    /// </summary>
    public static class ExcelImportMapStore {

        public const string SETTING_KEY = "excel_import_maps";
        public const string KEY_DEFAULT_ESTATE = "default_estate";
        public const string KEY_DEFAULT_CUSTOMER = "default_customer";
        public const string KEY_ZONKEN_ESTATE = "zonken_estate";
        public const string KEY_ZONKEN_CUSTOMER = "zonken_customer";

        /// <summary>
        /// Built-ins come first in fixed order, each replaced by a stored map with its key, then
        /// stored maps with other keys follow in stored order; the target filter is applied last,
        /// to this merged list.
        /// </summary>
        public static List<ExcelImportMap> all(string target = null) {
            List<ExcelImportMap> stored = load();
            List<ExcelImportMap> items = new List<ExcelImportMap>();
            foreach (ExcelImportMap item in builtins()) {
                ExcelImportMap edited = stored.FirstOrDefault(q => q.key == item.key);
                items.Add(edited ?? item);
            }
            items.AddRange(stored.Where(q => !items.Any(i => i.key == q.key)));
            if (!string.IsNullOrEmpty(target)) items = items.Where(q => q.target == target).ToList();
            return items;
        }

        public static ExcelImportMap find(string key) {
            // Goes through all(), so a built-in key returns its stored override when there is one.
            return all().FirstOrDefault(q => q.key == key);
        }

        /// <summary>
        /// True only when the key belongs to a built-in and a stored copy exists; calling remove
        /// with that key brings the built-in back.
        /// </summary>
        public static bool isOverridden(string key) {
            return builtins().Any(q => q.key == key) && load().Any(q => q.key == key);
        }

        public static void save(ExcelImportMap map) {
            if (string.IsNullOrEmpty(map.key)) {
                // A missing key is made from the unique id and the absolute hash of the name, then
                // written into the map object itself, so the caller sees the new key.
                map.key = "map_" + CoreHelper.uniqueIdTen().ToString() + "_" + Math.Abs((map.name == null ? 0 : map.name.GetHashCode())).ToString();
            }
            List<ExcelImportMap> items = load();
            // An entry with the same key is replaced and the saved map moves to the end of the
            // stored list; saving under a built-in key creates an override.
            items.RemoveAll(q => q.key == map.key);
            items.Add(map);
            store(items);
        }

        public static void remove(string key) {
            List<ExcelImportMap> items = load();
            items.RemoveAll(q => q.key == key);
            store(items);
        }

        private static List<ExcelImportMap> load() {
            string json = SettingLocalModel.get(SETTING_KEY, null);
            // An empty setting, or JSON that fails to decode, yields an empty list, so a later
            // save or remove writes back only the new list.
            if (string.IsNullOrWhiteSpace(json)) return new List<ExcelImportMap>();
            try {
                List<ExcelImportMap> items = CoreHelper.jsonDecode<List<ExcelImportMap>>(json);
                return items ?? new List<ExcelImportMap>();
            } catch (Exception) {
                return new List<ExcelImportMap>();
            }
        }

        private static void store(List<ExcelImportMap> items) {
            SettingLocalModel.set(SETTING_KEY, CoreHelper.jsonEncode(items));
        }

        /// <summary>
        /// Built on each call from code, so callers get fresh objects they can change without
        /// affecting later calls.
        /// </summary>
        public static List<ExcelImportMap> builtins() {
            return new List<ExcelImportMap> {
                defaultMap("estate", KEY_DEFAULT_ESTATE, "خروجی اکسل چالاک املاک - فایلینگ"),
                defaultMap("customer", KEY_DEFAULT_CUSTOMER, "خروجی اکسل چالاک املاک - درخواست ها"),
                zonkenEstate(),
                zonkenCustomer()
            };
        }

        /// <summary>
        /// Maps every catalog label to its own key, so a sheet whose headers are the catalog labels
        /// maps every column; where two labels normalize alike, the later field wins.
        /// </summary>
        private static ExcelImportMap defaultMap(string target, string key, string name) {
            ExcelImportMap map = new ExcelImportMap { key = key, name = name, target = target, builtin = true };
            foreach (ExcelField field in ExcelFieldCatalog.items(target)) {
                map.setField(field.label, field.key);
            }
            return map;
        }

        private static ExcelImportMap zonkenEstate() {

            // The deal type comes from the sheet name, and the titles below follow that layout,
            // several to one key, e.g. both the owner-name and applicant-name columns feed
            // owner_name.
            ExcelImportMap map = new ExcelImportMap {
                key = KEY_ZONKEN_ESTATE,
                name = "زونکن - فایل های ملک",
                target = "estate",
                builtin = true,
                sheet_name_as_type = true
            };

            // اسامی عینا از الگوی فایل زونکن
            map.setField("تاریخ", "created_at");
            map.setField("نوع معامله", "estate_direction_type");
            map.setField("شناسه فایل", "code");

            map.setField("نام مالک", "owner_name");
            map.setField("نام متقاضی", "owner_name");
            map.setField("شماره همراه", "owner_mobile");
            map.setField("تلفن ثابت", "owner_tel");

            map.setField("شهر", "estate_city");
            map.setField("نام محله یا خیابان اصلی", "estate_zone");
            map.setField("آدرس دقیق", "estate_loction");

            map.setField("متراژ زمین", "estate_estate_area");
            // Building area and shop-floor area both feed estate_foundation, so whichever of the
            // two columns a sheet has fills that field.
            map.setField("متراژ بنا", "estate_foundation");
            map.setField("متراژ کف مغازه", "estate_foundation");
            map.setField("تعداد اتاق", "estate_number_sleeps");
            map.setField("طبقه", "estate_floor");
            map.setField("کل طبقات ساختمان", "estate_all_floors");
            map.setField("تعداد واحد در طبقه", "estate_number_unit_per_floor");
            map.setField("تعداد کل واحدها", "estate_total_units");
            map.setField("سال ساخت", "estate_age");
            map.setField("عرض ملک", "estate_meterage_width_estate");
            map.setField("دهنه مغازه (متر)", "estate_meterage_estate");
            map.setField("انبار تجاری", "estate_has_store");

            // A price column and its ceiling variant map to the same amount field, so a sheet with
            // either header fills it.
            map.setField("قیمت کل", "sale_selling_price");
            map.setField("سقف مبلغ خرید", "sale_selling_price");
            map.setField("قیمت هر متر", "sale_price_per_meter_based_on_amount");
            map.setField("مبلغ رهن", "mortgagerent_mortgage_amount");
            map.setField("سقف مبلغ رهن", "mortgagerent_mortgage_amount");
            map.setField("مبلغ اجاره", "mortgagerent_rent_amount");
            map.setField("سقف مبلغ اجاره", "mortgagerent_rent_amount");

            map.setField("ویژگی ها", "features");
            map.setField("توضیحات", "estate_additional_details");

            return map;
        }

        private static ExcelImportMap zonkenCustomer() {

            // Rows are kept only when their deal-type column contains the applicant token, and
            // that same column also feeds request_type.
            ExcelImportMap map = new ExcelImportMap {
                key = KEY_ZONKEN_CUSTOMER,
                name = "زونکن - متقاضی ها",
                target = "customer",
                builtin = true,
                sheet_name_as_type = true,
                filter_column = "نوع معامله",
                filter_values = "متقاضی"
            };

            map.setField("نوع معامله", "request_type");
            map.setField("نام متقاضی", "name");
            map.setField("نام مالک", "name");
            map.setField("شماره همراه", "tel");
            map.setField("تلفن ثابت", "tel");

            map.setField("شهر", "estate_city");
            map.setField("نام محله یا خیابان اصلی", "estate_zone");

            map.setField("متراژ زمین", "estate_estate_area");
            map.setField("متراژ بنا", "estate_foundation");
            map.setField("متراژ کف مغازه", "estate_foundation");
            map.setField("تعداد اتاق", "estate_number_sleeps");
            map.setField("طبقه", "estate_floor");
            map.setField("کل طبقات ساختمان", "estate_all_floors");
            map.setField("حداکثر سال ساخت", "estate_age");

            // The purchase and mortgage ceilings both feed maximum_budget, while the rent ceiling
            // has its own maximum field.
            map.setField("سقف مبلغ خرید", "maximum_budget");
            map.setField("سقف مبلغ رهن", "maximum_budget");
            map.setField("سقف مبلغ اجاره", "mortgagerent_rent_amount_max");

            map.setField("ویژگی ها", "features");
            map.setField("توضیحات", "description");

            return map;
        }
    }

    public class ExcelImportOptions {
        public string filePath { get; set; }
        public ExcelImportMap map { get; set; }

        public List<string> sheets { get; set; }

        /// <summary>
        /// Nullable, so an unset default stays distinct from an id of 0.
        /// </summary>
        public int? defaultCityId { get; set; }
        public int? defaultCatId { get; set; }
    }

    public class ExcelImportResult {
        public int total { get; set; }
        public int inserted { get; set; }
        public int updated { get; set; }
        public int skipped { get; set; }
        public int filtered { get; set; }
        public int failed { get; set; }
        public List<string> messages { get; set; } = new List<string>();

        public void log(string message) {
            // Keeps at most 500 messages; any message after that is dropped without notice.
            if (messages.Count < 500) messages.Add(message);
        }

        public string summary {
            // The figure labelled as plain skipped is skipped minus filtered, so filtered rows are
            // counted inside skipped: skipped 12 with filtered 5 prints 5 and 7.
            get { return "کل سطر ها: " + total.ToString() + " | ثبت جدید: " + inserted.ToString() + " | به روزرسانی: " + updated.ToString() + " | رد شده با فیلتر: " + filtered.ToString() + " | رد شده: " + (skipped - filtered).ToString() + " | خطا: " + failed.ToString(); }
        }
    }

    public class ExcelPreviewRow {
        public string sheet { get; set; }
        public int row { get; set; }
        public string status { get; set; }
        /// <summary>
        /// Starts as an empty dictionary, so values can be added without a null check.
        /// </summary>
        public Dictionary<string, string> values { get; set; } = new Dictionary<string, string>();
    }
}
