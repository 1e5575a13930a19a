/*
 * Defines the fixed field lists that an Excel import or export can target: one for property
 * records and one for applicant records, chosen by a target string. Each list is built on first
 * request from small factory helpers that set a field's key, label, kind and group, plus whatever
 * the kind needs (enum group and property name, owner sub-field, or zone level). Both lists splice
 * in the same block of property specifications and amenities. Key lookup and the normalized-label
 * dictionary read from whichever list the target selects, so their results follow that list's
 * order.
 */
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.ExcelTransfer.Classes {
    public static class ExcelFieldCatalog {

        /// <summary>
        /// Filled lazily by estate() and customer() and then returned as is, so every caller gets
        /// the same list instance and a change one caller makes to it is seen by all later callers.
        /// </summary>
        private static List<ExcelField> cacheEstate;
        private static List<ExcelField> cacheCustomer;

        /// <summary>
        /// Only the exact string "customer" selects the applicant list; any other value, including
        /// null or "Customer", falls back to the property list.
        /// </summary>
        public static List<ExcelField> items(string target) {
            return target == "customer" ? customer() : estate();
        }

        /// <summary>
        /// Returns null for a null or empty key as well as for an unknown one; if a key appeared
        /// twice, the first field in list order would win.
        /// </summary>
        public static ExcelField find(string target, string key) {
            if (string.IsNullOrEmpty(key)) return null;
            return items(target).FirstOrDefault(q => q.key == key);
        }

        // عنوان نرمال شده -> کلید فیلد
        public static Dictionary<string, string> labelMap(string target) {
            // If two fields normalize to the same label, the first in list order keeps the entry,
            // whereas ExcelImportMapStore.defaultMap calls setField per label and so keeps the
            // last.
            Dictionary<string, string> map = new Dictionary<string, string>();
            foreach (ExcelField item in items(target)) {
                string label = ExcelValue.normalize(item.label);
                if (!map.ContainsKey(label)) map[label] = item.key;
            }
            return map;
        }

        // فرم فایلینگ - همان گروه بندی صفحه فرم ملک
        public static List<ExcelField> estate() {

            // A cached list is returned without rebuilding; the order of the Add calls below is
            // the order every caller sees.
            if (cacheEstate != null) return cacheEstate;

            List<ExcelField> items = new List<ExcelField>();

            // Deal type and cat are built inline with their own kinds because they need nothing
            // beyond key, label, kind and group.
            items.Add(text("code", "کد ملک", "شناسه"));
            items.Add(date("created_at", "تاریخ ثبت", "شناسه"));
            items.Add(new ExcelField { key = "estate_direction_type", label = "نوع معامله", kind = ExcelFieldKind.DirectionType, group = "شناسه" });
            items.Add(new ExcelField { key = "cat", label = "زونکن", kind = ExcelFieldKind.Cat, group = "شناسه" });
            items.Add(boolean("is_archived", "بایگانی", "شناسه"));

            // The third argument is stored as ownerField, the sub-field of the owner the column
            // refers to, e.g. "owner_mobile" carries "mobile".
            items.Add(owner("owner_name", "نام مالک", "name"));
            items.Add(owner("owner_mobile", "موبایل مالک", "mobile"));
            items.Add(owner("owner_tel", "تلفن مالک", "tel"));
            items.Add(owner("owner_national_code", "کد ملی مالک", "national_code"));
            items.Add(owner("owner_address", "آدرس مالک", "address"));

            // Levels 0, 1 and 2 rank estate_state, estate_city and estate_zone; zone() also sets
            // property to the key plus "_id", e.g. "estate_city_id".
            items.Add(zone("estate_state", "استان", 0));
            items.Add(zone("estate_city", "شهر", 1));
            items.Add(zone("estate_zone", "محله", 2));
            items.Add(text("estate_loction", "نشانی ملک", "موقعیت"));

            // Inserted after the location fields and before the amounts, the same position it
            // takes in the applicant list.
            items.AddRange(estateShared());

            // Sale, mortgage-rent and pre-sale amounts share one group; the deal is told apart
            // only by the key prefix.
            items.Add(number("sale_selling_price", "مبلغ فروش", "مبالغ"));
            items.Add(number("sale_loan_amount", "مبلغ وام", "مبالغ"));
            items.Add(number("sale_margin", "حاشیه", "مبالغ"));
            items.Add(number("sale_amount_installment", "مبلغ قسط", "مبالغ"));
            items.Add(number("sale_price_per_meter_based_on_amount", "قیمت هر متر", "مبالغ"));
            items.Add(number("sale_dong_sand", "دانگ سند", "مبالغ"));
            items.Add(number("mortgagerent_mortgage_amount", "مبلغ رهن", "مبالغ"));
            items.Add(number("mortgagerent_rent_amount", "مبلغ اجاره", "مبالغ"));
            items.Add(boolean("mortgagerent_owner_resides", "سکونت مالک", "مبالغ"));
            items.Add(number("presale_presale_amount", "مبلغ پیش فروش", "مبالغ"));
            items.Add(number("presale_prepaid_amount", "مبلغ پیش پرداخت", "مبالغ"));
            items.Add(date("presale_delivery_date", "تاریخ تحویل", "مبالغ"));

            // Sale-only enums: enumGroup names the option set, e.g. "density", and property
            // becomes "sale_density_id".
            items.Add(enumField("sale_density", "تراکم", "density", "مشخصات"));
            items.Add(enumField("sale_price_per_meter_based_on", "قیمت هر متر بر اساس", "selling_price_per_meter_based_on", "مشخصات"));
            items.Add(enumField("sale_type_document", "نوع سند", "selling_type_document", "مشخصات"));

            items.Add(text("estate_suitable_for", "مناسب برای", "توضیحات"));
            items.Add(text("estate_additional_details", "توضیحات", "توضیحات"));
            items.Add(text("exchange_with", "معاوضه با", "توضیحات"));
            items.Add(new ExcelField { key = "features", label = "ویژگی ها", kind = ExcelFieldKind.Features, group = "توضیحات" });

            // Assigning and returning in one expression fills the cache, so later calls skip the
            // build.
            return cacheEstate = items;
        }

        // فرم متقاضی - همان گروه بندی صفحه فرم متقاضی
        public static List<ExcelField> customer() {

            // Same cache rule as the property list: the first build is kept and reused.
            if (cacheCustomer != null) return cacheCustomer;

            List<ExcelField> items = new List<ExcelField>();

            items.Add(text("name", "نام متقاضی", "شناسه"));
            items.Add(text("tel", "شماره تماس", "شناسه"));
            // Both request-type columns use dedicated kinds built inline, like deal type in the
            // property list.
            items.Add(new ExcelField { key = "request_type", label = "نوع درخواست", kind = ExcelFieldKind.RequestType, group = "شناسه" });
            items.Add(new ExcelField { key = "request_type2", label = "نوع کاربری", kind = ExcelFieldKind.RequestType2, group = "شناسه" });
            items.Add(date("date_end", "تاریخ اعتبار", "شناسه"));
            items.Add(boolean("status", "انجام شده", "شناسه"));

            items.Add(zone("estate_state", "استان", 0));
            items.Add(zone("estate_city", "شهر", 1));
            items.Add(zone("estate_zone", "محله", 2));

            items.AddRange(estateShared());

            // Applicant amounts are ranges, so each minimum and maximum is its own numeric field.
            items.Add(number("minimum_budget", "حداقل بودجه", "مبالغ"));
            items.Add(number("maximum_budget", "حداکثر بودجه", "مبالغ"));
            items.Add(number("mortgagerent_rent_amount_min", "حداقل مبلغ اجاره", "مبالغ"));
            items.Add(number("mortgagerent_rent_amount_max", "حداکثر مبلغ اجاره", "مبالغ"));

            items.Add(text("description", "توضیحات", "توضیحات"));
            items.Add(new ExcelField { key = "features", label = "ویژگی ها", kind = ExcelFieldKind.Features, group = "توضیحات" });

            return cacheCustomer = items;
        }

        // فیلدهایی که در هر دو فرم وجود دارند
        private static List<ExcelField> estateShared() {
            // A new list and new field objects are created on each call, so the two catalogs never
            // share ExcelField instances. An amenity flag is followed by its numeric companion
            // where one exists, e.g. "estate_has_parking" then "estate_parking_value".
            return new List<ExcelField> {
                enumField("estate_type_estate", "نوع ملک", "type_estate", "مشخصات"),
                enumField("estate_condition_building", "وضعیت بنا", "condition_building", "مشخصات"),
                enumField("estate_direction", "جهت", "direction", "مشخصات"),
                enumField("estate_view", "نما", "view", "مشخصات"),
                enumField("estate_floor_covering", "کفپوش", "floor_covering", "مشخصات"),
                enumField("estate_kitchen_service", "سرویس آشپزخانه", "kitchen_service", "مشخصات"),
                enumField("estate_water", "آب", "water", "مشخصات"),
                enumField("estate_power", "برق", "power", "مشخصات"),
                enumField("estate_gas", "گاز", "gas", "مشخصات"),
                enumField("estate_tel", "تلفن", "tel", "مشخصات"),
                enumField("estate_wall", "دیوار", "wall", "مشخصات"),
                enumField("estate_total_area_type", "واحد مساحت", "total_area_type", "مشخصات"),
                number("estate_estate_area", "مساحت کل", "مشخصات"),
                number("estate_foundation", "زیربنا", "مشخصات"),
                number("estate_number_sleeps", "تعداد خواب", "مشخصات"),
                number("estate_floor", "طبقه", "مشخصات"),
                number("estate_all_floors", "تعداد کل طبقات", "مشخصات"),
                number("estate_number_unit_per_floor", "تعداد واحد در طبقه", "مشخصات"),
                number("estate_total_units", "تعداد کل واحدها", "مشخصات"),
                number("estate_total_assignment", "تعداد واگذاری", "مشخصات"),
                number("estate_commercial_area", "متراژ تجاری", "مشخصات"),
                number("estate_ceiling_height", "ارتفاع سقف", "مشخصات"),
                number("estate_age", "سال ساخت", "مشخصات"),
                number("estate_meterage_estate", "متراژ بر ملک", "مشخصات"),
                number("estate_meterage_width_estate", "متراژ عرض ملک", "مشخصات"),
                boolean("estate_has_store", "انباری", "امکانات"),
                number("estate_store_value", "متراژ انباری", "امکانات"),
                boolean("estate_has_parking", "پارکینگ", "امکانات"),
                number("estate_parking_value", "تعداد پارکینگ", "امکانات"),
                boolean("estate_has_patio", "پاسیو", "امکانات"),
                number("estate_patio_value", "متراژ پاسیو", "امکانات"),
                boolean("estate_is_deadendroad", "بن بست", "امکانات"),
                boolean("estate_has_elevator", "آسانسور", "امکانات"),
                boolean("estate_is_independent", "مستقل", "امکانات"),
                boolean("estate_has_balcony", "بالکن", "امکانات"),
                boolean("estate_has_yard", "حیاط", "امکانات"),
                boolean("estate_has_independent_entrance", "ورودی مستقل", "امکانات")
            };
        }

        private static ExcelField text(string key, string label, string group) {
            return new ExcelField { key = key, label = label, kind = ExcelFieldKind.Text, group = group };
        }

        private static ExcelField number(string key, string label, string group) {
            return new ExcelField { key = key, label = label, kind = ExcelFieldKind.Number, group = group };
        }

        private static ExcelField boolean(string key, string label, string group) {
            return new ExcelField { key = key, label = label, kind = ExcelFieldKind.Bool, group = group };
        }

        private static ExcelField date(string key, string label, string group) {
            return new ExcelField { key = key, label = label, kind = ExcelFieldKind.Date, group = group };
        }

        /// <summary>
        /// The option-set name is kept apart from the key, and property is the key plus "_id":
        /// "estate_view" gives "estate_view_id".
        /// </summary>
        private static ExcelField enumField(string key, string label, string enumGroup, string group) {
            return new ExcelField { key = key, label = label, kind = ExcelFieldKind.Enum, enumGroup = enumGroup, property = key + "_id", group = group };
        }

        /// <summary>
        /// Every owner field lands in the same owner group, wherever it is added.
        /// </summary>
        private static ExcelField owner(string key, string label, string ownerField) {
            return new ExcelField { key = key, label = label, kind = ExcelFieldKind.Owner, ownerField = ownerField, group = "مالک" };
        }

        private static ExcelField zone(string key, string label, int level) {
            return new ExcelField { key = key, label = label, kind = ExcelFieldKind.Zone, zoneLevel = level, property = key + "_id", group = "موقعیت" };
        }
    }
}
