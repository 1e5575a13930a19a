/*
 * Runs as a migration that seeds the estate option groups, each with its items. Up calls seed once
 * per group, in a fixed order. For a new key, seed inserts the group row under the current Auth
 * user. It then inserts one item row per name, in the order the names are given. Down removes
 * nothing.
 */
using DalraVan.Modules.Estate.Model.Estate;
using FluentMigrator;
using Modules.Login;
using SqlKata.Execution;

namespace Modules.Estate.Migrations
{
    /// <summary>
    /// The option groups EstateForm, EstateIndex, EstateSearch and EstateFloorForm look up by key,
    /// with their starting items. A group whose key already exists is left as it is.
    /// </summary>
    [Migration(20260907100000)]
    public class SeedEstateEnumTable : Migration
    {
        public override void Up()
        {
            seed("estate_features", "امکانات", "کولر", "پکیج", "شوفاژ", "استخر", "سونا", "جکوزی", "لابی", "نگهبانی", "آیفون تصویری", "درب ریموت");
            seed("type_estate", "نوع ملک", "آپارتمان", "ویلایی", "اداری", "تجاری", "زمین", "نامشخص");
            seed("condition_building", "وضعیت ساختمان", "بتونی", "آهن", "آجری");
            seed("direction", "جهت", "شمالی", "جنوبی", "شرقی", "غربی");
            seed("view", "نما", "سنگ", "سیمان سفید", "آجر نما", "کامپوزیت");
            seed("floor_covering", "کف پوش", "سرامیک", "پارکت", "سنگ", "موکت");
            seed("kitchen_service", "سرویس آشپزخانه", "MDF", "هایگلاس", "ممبران", "فلزی");
            seed("water", "آب", "مشترک", "مستقل");
            seed("power", "برق", "مشترک", "مستقل");
            seed("gas", "گاز", "مشترک", "مستقل");
            seed("tel", "تلفن", "مستقل", "مشترک", "ندارد");
            seed("wall", "دیوار", "گچ", "رنگ", "کاغذ دیواری");
            seed("total_area_type", "واحد مساحت", "متر", "هکتار");
            // The floor items are stored as item names, so "-1" and "0" are text here, not
            // numbers.
            seed("floor", "طبقه", "-1", "0", "1", "2", "3", "4", "5");
            seed("density", "تراکم", "کم", "متوسط", "زیاد");
            seed("selling_price_per_meter_based_on", "قیمت هر متر بر اساس", "مساحت", "زیربنا", "متر");
            seed("selling_type_document", "نوع سند", "ملکی", "قولنامه ای", "وقفی", "تعاونی");
            seed("mortgagerent_rent_transfer", "واگذاری به", "خانواده", "مجرد", "دانشجو", "شرکت");
            seed("commercial", "کاربری", "مسکونی", "تجاری", "اداری");
        }

        protected void seed(string key, string name, params string[] items)
        {
            // The check looks only at the key, so a group already present keeps its own items, and
            // names added to a list above never reach it.
            if (new EstateEnumGroupModel().Query().Where("key", key).FirstOrDefault<EstateEnumGroupModel>() != null)
                return;

            // InsertGet returns the new row, whose id links every item inserted below to this
            // group.
            var grp = new EstateEnumGroupModel().InsertGet<EstateEnumGroupModel>(
                new { user_id = Auth.userId, name = name, key = key });

            // Each item is a separate insert.
            foreach (var item in items)
                new EstateEnumItemModel().Insert(new { group_id = grp.id, name = item });
        }

        public override void Down()
        {
        }
    }
}
