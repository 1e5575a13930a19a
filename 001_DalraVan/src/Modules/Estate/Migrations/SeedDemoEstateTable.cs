using DalraVan.Modules.Core;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Zone.Model;
using FluentMigrator;
using Modules.Login;
using SqlKata.Execution;

namespace Modules.Estate.Migrations
{
    [Migration(20260907100002)]
    public class SeedDemoEstateTable : Migration
    {
        public override void Up()
        {
            if (new EstateModel().Query().Count<int>() > 0) return;

            EstateCatModel? cat = new EstateCatModel().Query().Where("is_default", true).FirstOrDefault<EstateCatModel>() ?? new EstateCatModel().Query().FirstOrDefault<EstateCatModel>();
            int? catId = cat?.id;
            int? provinceId = zone("تهران"); int? cityId = zone("تهران", provinceId);
            EstateOwnerModel owner1 = new EstateOwnerModel().InsertGet<EstateOwnerModel>(new { user_id = Auth.userId, name = "رضا محمدی", mobile = "09121234567", phone = "02188223344", gps_lost = "0079458213", postal_code = "تهران، سعادت\u200Cآباد، خیابان بهزاد، پلاک ۱۲، واحد ۳" });
            EstateOwnerModel owner2 = new EstateOwnerModel().InsertGet<EstateOwnerModel>(new { user_id = Auth.userId, name = "مریم کریمی", mobile = "09359876543", phone = "02177889900", gps_lost = "0064128877", postal_code = "تهران، تهرانپارس، فلکه دوم، خیابان ۱۹۶ شرقی، پلاک ۴۵" });

            new EstateModel().Insert(new
            {
                user_id = Auth.userId, estate_cat_id = catId, register_date = Carbon.Now(), code = "1001", estate_owner_id = owner1.id,
                transaction = "sale", estate_type_estate_id = enumId("type_estate", "آپارتمان"), estate_condition_building_id = enumId("condition_building", "بتونی"),
                estate_direction_id = enumId("direction", "شمالی"), estate_view_id = enumId("view", "سنگ"), estate_floor_covering_id = enumId("floor_covering", "سرامیک"),
                estate_kitchen_service_id = enumId("kitchen_service", "MDF"), water = enumId("water", "مشترک"), power = enumId("power", "مستقل"), gas = enumId("gas", "مشترک"), phone = enumId("tel", "مستقل"), wall = enumId("wall", "گچ"),
                estate_province_id = provinceId, estate_city_id = cityId, location = "سعادت\u200Cآباد، خیابان بهزاد", meterage = 120, actual_meterage = 118,
                room_number = 2, floor_number = 3, floor = 5, year_building_construction = 2, unit_number = 6, total_number_floors = 3,
                facility_parking = true, number_parking = 1, underground_parking = true, number_underground_parking = 1, exhaust = true, repository = true,
                sell = 9600000000L, selling_price_per_meter_based_on = enumId("selling_price_per_meter_based_on", "مساحت"), selling_price_per_meter = 80000000, selling_type_document = enumId("selling_type_document", "ملکی"),
                rent = 6, rent_mortgage = 300000000,
                description_about_estate = "نمونه\u200Cی آموزشی: آپارتمان نوساز با نور عالی، کابینت MDF و پارکینگ سندی."
            });

            new EstateModel().Insert(new
            {
                user_id = Auth.userId, estate_cat_id = catId, register_date = Carbon.Now(), code = "1002", estate_owner_id = owner2.id,
                transaction = "mortgage_rent", estate_type_estate_id = enumId("type_estate", "آپارتمان"), estate_condition_building_id = enumId("condition_building", "آهن"),
                estate_direction_id = enumId("direction", "جنوبی"), estate_view_id = enumId("view", "سیمان سفید"), estate_floor_covering_id = enumId("floor_covering", "سرامیک"),
                estate_kitchen_service_id = enumId("kitchen_service", "MDF"), water = enumId("water", "مشترک"), power = enumId("power", "مشترک"), gas = enumId("gas", "مشترک"), phone = enumId("tel", "مستقل"), wall = enumId("wall", "رنگ"),
                estate_province_id = provinceId, estate_city_id = cityId, location = "تهرانپارس، خیابان ۱۹۶ شرقی", meterage = 78, actual_meterage = 75,
                room_number = 2, floor_number = 2, floor = 4, year_building_construction = 2, unit_number = 14, total_number_floors = 3,
                facility_parking = true, number_parking = 1, facility_repository = false, repository = true,
                mortgage = 500000000, rent = 12000000, buy = false,
                description_about_estate = "نمونه\u200Cی آموزشی: واحد دو خوابه\u200Cی بازسازی\u200Cشده، مناسب زوج جوان، تحویل فوری."
            });
        }

        protected int? enumId(string groupKey, string name)
        {
            EstateEnumGroupModel? group = new EstateEnumGroupModel().Query().Where("key", groupKey).FirstOrDefault<EstateEnumGroupModel>();
            if (group == null) return null;
            EstateEnumItemModel? item = new EstateEnumItemModel().Query().Where("group_id", group.id).Where("name", name).FirstOrDefault<EstateEnumItemModel>();
            return item?.id;
        }

        protected int? zone(string name, int? parentId = null)
        {
            ZoneModel? z = new ZoneModel().Query().Where("name", name).Where(q => parentId == null ? q.WhereNull("parent_id") : q.Where("parent_id", parentId)).FirstOrDefault<ZoneModel>();
            return z?.id;
        }

        public override void Down() { }
    }
}
