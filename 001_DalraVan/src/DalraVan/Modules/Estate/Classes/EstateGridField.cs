/*
 * Defines the set of columns an estate grid can show and remembers which of them the user wants
 * visible. items builds the fixed catalogue of columns. visibleKeys reads the chosen keys from
 * local settings as a comma-separated string, falling back to the entries marked isDefault, and
 * keeps the result in a static cache. itemsWithState copies that choice onto fresh catalogue
 * entries for a picker, and save writes the checked keys back and replaces the cache, so later
 * reads skip the settings store.
 */
using DalraVan.Modules.Setting.Model;
using HandyControl.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.Estate.Classes
{
    /// <summary>
    /// One grid column: key identifies it in saved settings and label is shown to the user; only
    /// isChecked raises a change notification, so a bound checkbox stays in sync while the other
    /// properties are set once at creation.
    /// </summary>
    public class EstateGridField : BindablePropertyBase
    {
        public string key { get; set; }
        public string label { get; set; }
        protected bool _isChecked = true;
        public bool isChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                RaisePropertyChanged("isChecked");

            }
        }
        /// <summary>
        /// Whether the column is visible when nothing has been saved yet; entries in items() that
        /// omit it stay visible by default.
        /// </summary>
        public bool isDefault { get; set; } = true;
    }

    public class EstateGridFields
    {
        public const string SETTING_KEY = "estate_grid_fields";

        /// <summary>
        /// Visible keys from the last load or save; null means nothing has been loaded yet, so the
        /// first visibleKeys call reads the setting.
        /// </summary>
        protected static HashSet<string> cache = null;

        // همه فیلدهای موجود در گرید (label و key)
        public static List<EstateGridField> items()
        {
            // A new list of new objects is built on each call, so callers can change isChecked
            // without affecting each other or later calls.
            return new List<EstateGridField> {
                new EstateGridField { key = "owner_name", label = "نام مالک" },
    new EstateGridField { key = "owner_mobile", label = "موبایل مالک", isDefault = false},
    new EstateGridField { key = "owner_tel", label = "تلفن مالک", isDefault = false},
    new EstateGridField { key = "estate_type_estate", label = "نوع ملک" },
    new EstateGridField { key = "estate_estate_area", label = "مساحت کل" },
    new EstateGridField { key = "estate_foundation", label = "زیر بنا" },
    new EstateGridField { key = "estate_number_sleeps", label = "تعداد خواب" },
    new EstateGridField { key = "estate_city", label = "شهر", isDefault = false},
    new EstateGridField { key = "zone", label = "محدوده" },
    new EstateGridField { key = "estate_loction", label = "نشانی ملک", isDefault = false },
    new EstateGridField { key = "estate_floor", label = "طبقه" },
    new EstateGridField { key = "estate_all_floors", label = "تعداد کل طبقات", isDefault = false},
    new EstateGridField { key = "estate_number_unit_per_floor", label = "تعداد واحد در طبقه", isDefault = false},
    new EstateGridField { key = "estate_age", label = "سن بنا", isDefault = false},
    new EstateGridField { key = "estate_condition_building", label = "وضعیت بنا", isDefault = false},
    new EstateGridField { key = "estate_direction", label = "جهت", isDefault = false},
    new EstateGridField { key = "sale_type_document", label = "نوع سند", isDefault = false},
    new EstateGridField { key = "estate_has_parking", label = "پارکینگ", isDefault = false },
    new EstateGridField { key = "estate_has_elevator", label = "آسانسور", isDefault = false},
    new EstateGridField { key = "estate_has_store", label = "انباری", isDefault = false },
    new EstateGridField { key = "cat", label = "زونکن", isDefault = false},
    new EstateGridField { key = "created_at", label = "تاریخ ثبت", isDefault = false},
    new EstateGridField { key = "estate_additional_details", label = "توضیحات تکمیلی", isDefault = false },
    new EstateGridField { key = "sale_selling_price", label = "مبلغ فروش" },
    new EstateGridField { key = "mortgagerent_mortgage_amount", label = "مبلغ رهن" },
    new EstateGridField { key = "mortgagerent_rent_amount", label = "مبلغ اجاره" },
    new EstateGridField { key = "presale_presale_amount", label = "مبلغ پیش فروش" },
    new EstateGridField { key = "presale_prepaid_amount", label = "مبلغ پیش پرداخت" },
    new EstateGridField { key = "presale_delivery_date", label = "تاریخ تحویل" },
    new EstateGridField { key = "by_user", label = "توسط (ثبت کننده)" },
    new EstateGridField { key = "is_archived", label = "برچسب بایگانی" },
            };
        }

        public static List<EstateGridField> itemsWithState()
        {
            var visible = visibleKeys();
            var items = EstateGridFields.items();

            foreach(var item in items)
            {
                // An entry is checked only if its key is currently visible; saved keys with no
                // matching catalogue entry do not appear in this list.
                item.isChecked = visible.Contains(item.key);
            }

            return items;
        }

        // لیست key های قابل نمایش (ذخیره شده در تنظیمات، یا پیش‌فرض)
        public static HashSet<string> visibleKeys()
        {
            if (cache != null) return cache;

            string saved = Setting.Model.SettingLocalModel.get(SETTING_KEY, null);
            // A non-null saved string, even one holding no keys, replaces the defaults entirely;
            // only a missing setting falls back to the isDefault entries.
            if (saved == null)
                return cache = new HashSet<string>(items().Where(q => q.isDefault).Select(q => q.key));

            // اگر چیزی ذخیره شده، همان مبنا است
            var keys = saved.Split(',').Select(q => q.Trim()).Where(q => q != "");
            // Example: " owner_name, zone,,cat" gives {owner_name, zone, cat}, because each entry
            // is trimmed and blank entries are dropped.
            return cache = new HashSet<string>(keys);
        }

        public static bool isVisible(string key)
        {
            return EstateGridFields.visibleKeys().Contains(key);
        }

        public static void save(IEnumerable<EstateGridField> list)
        {
            // Keys keep the order of the passed list and unchecked entries are left out, so saving
            // with none checked stores a string with no keys.
            var keys = list.Where(q => q.isChecked).Select(q => q.key).ToList();
            Setting.Model.SettingLocalModel.set(SETTING_KEY, string.Join(",", keys));
            // Updating the cache here makes isVisible reflect the new choice at once, without
            // reading the setting back.
            cache = new HashSet<string>(keys);
        }
    }
}
