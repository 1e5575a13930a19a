/*
 * Seeds two demo estate listings, one for sale and one for mortgage/rent, each with a new owner
 * row, but only while the estates table is empty. Before inserting, it resolves a category, a
 * province and city zone, and every lookup column by name. Any lookup that finds no row leaves
 * that column null instead of stopping the seed. The later rent/sale seed finds these listings
 * through their codes "1001" and "1002".
 */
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
            // If any estate exists, nothing is inserted, not even the owners, so running this on a
            // populated database changes nothing.
            if (new EstateModel().Query().Count<int>() > 0) return;

            // Uses the category flagged is_default, and otherwise the first category of any kind;
            // with no categories at all, cat is null and cat_id is stored as null.
            EstateCatModel? cat = new EstateCatModel().Query().Where("is_default", true).FirstOrDefault<EstateCatModel>() ?? new EstateCatModel().Query().FirstOrDefault<EstateCatModel>();
            int? catId = cat?.id;
            // The province lookup matches only a top-level zone. The city lookup matches a zone of
            // the same name whose parent_id is the province id. If the province is missing, both
            // ids end up null.
            int? provinceId = zone("تهران"); int? cityId = zone("تهران", provinceId);
            // InsertGet returns the stored row, so its generated id can be used as owner_id in the
            // listing below.
            EstateOwnerModel owner1 = new EstateOwnerModel().InsertGet<EstateOwnerModel>(new { user_id = Auth.userId, name = "رضا محمدی", mobile = "09121234567", tel = "02188223344", national_code = "0079458213", address = "تهران، سعادت\u200Cآباد، خیابان بهزاد، پلاک ۱۲، واحد ۳" });
            EstateOwnerModel owner2 = new EstateOwnerModel().InsertGet<EstateOwnerModel>(new { user_id = Auth.userId, name = "مریم کریمی", mobile = "09359876543", tel = "02177889900", national_code = "0064128877", address = "تهران، تهرانپارس، فلکه دوم، خیابان ۱۹۶ شرقی، پلاک ۴۵" });

            // The sale listing uses code "1001". Its price per meter agrees with the total:
            // 9,600,000,000 / 120 m² = 80,000,000. The total price exceeds int range, so it is
            // held as a long.
            new EstateModel().Insert(new
            {
                user_id = Auth.userId, cat_id = catId, created_at = Carbon.Now(), code = "1001", owner_id = owner1.id,
                estate_direction_type = "sale", estate_type_estate_id = enumId("type_estate", "آپارتمان"), estate_condition_building_id = enumId("condition_building", "بتونی"),
                estate_direction_id = enumId("direction", "شمالی"), estate_view_id = enumId("view", "سنگ"), estate_floor_covering_id = enumId("floor_covering", "سرامیک"),
                estate_kitchen_service_id = enumId("kitchen_service", "MDF"), estate_water_id = enumId("water", "مشترک"), estate_power_id = enumId("power", "مستقل"), estate_gas_id = enumId("gas", "مشترک"), estate_tel_id = enumId("tel", "مستقل"), estate_wall_id = enumId("wall", "گچ"),
                estate_state_id = provinceId, estate_city_id = cityId, estate_loction = "سعادت\u200Cآباد، خیابان بهزاد", estate_estate_area = 120, estate_foundation = 118,
                estate_number_sleeps = 2, estate_floor = 3, estate_all_floors = 5, estate_age = 2, estate_total_units = 6,
                estate_has_parking = true, estate_parking_value = 1, estate_has_store = true,
                sale_selling_price = 9600000000L, sale_price_per_meter_based_on_id = enumId("selling_price_per_meter_based_on", "مساحت"), sale_price_per_meter_based_on_amount = 80000000, sale_type_document_id = enumId("selling_type_document", "ملکی"),
                sale_loan_amount = 300000000,
                estate_additional_details = "نمونه\u200Cی آموزشی: آپارتمان نوساز با نور عالی، کابینت MDF و پارکینگ سندی."
            });

            // The mortgage/rent listing uses code "1002". It fills the mortgagerent_ amounts
            // instead of the sale_ fields.
            new EstateModel().Insert(new
            {
                user_id = Auth.userId, cat_id = catId, created_at = Carbon.Now(), code = "1002", owner_id = owner2.id,
                estate_direction_type = "mortgage_rent", estate_type_estate_id = enumId("type_estate", "آپارتمان"), estate_condition_building_id = enumId("condition_building", "آهن"),
                estate_direction_id = enumId("direction", "جنوبی"), estate_view_id = enumId("view", "سیمان سفید"), estate_floor_covering_id = enumId("floor_covering", "سرامیک"),
                estate_kitchen_service_id = enumId("kitchen_service", "MDF"), estate_water_id = enumId("water", "مشترک"), estate_power_id = enumId("power", "مشترک"), estate_gas_id = enumId("gas", "مشترک"), estate_tel_id = enumId("tel", "مستقل"), estate_wall_id = enumId("wall", "رنگ"),
                estate_state_id = provinceId, estate_city_id = cityId, estate_loction = "تهرانپارس، خیابان ۱۹۶ شرقی", estate_estate_area = 78, estate_foundation = 75,
                estate_number_sleeps = 2, estate_floor = 2, estate_all_floors = 4, estate_age = 2, estate_total_units = 14,
                estate_has_parking = true, estate_parking_value = 1, estate_has_store = true,
                mortgagerent_mortgage_amount = 500000000, mortgagerent_rent_amount = 12000000,
                estate_additional_details = "نمونه\u200Cی آموزشی: واحد دو خوابه\u200Cی بازسازی\u200Cشده، مناسب زوج جوان، تحویل فوری."
            });
        }

        /// <summary>
        /// Runs two queries, first for the group by its key and then for the item by group id and
        /// exact name. It returns null if either is missing; for example, enumId("water", "مشترک")
        /// gives null when no "water" group exists.
        /// </summary>
        protected int? enumId(string groupKey, string name)
        {
            EstateEnumGroupModel? group = new EstateEnumGroupModel().Query().Where("key", groupKey).FirstOrDefault<EstateEnumGroupModel>();
            if (group == null) return null;
            EstateEnumItemModel? item = new EstateEnumItemModel().Query().Where("group_id", group.id).Where("name", name).FirstOrDefault<EstateEnumItemModel>();
            return item?.id;
        }

        /// <summary>
        /// With parentId null it adds WhereNull("parent_id"); otherwise it requires that exact
        /// parent. A name therefore resolves differently depending on the level it is looked up at.
        /// </summary>
        protected int? zone(string name, int? parentId = null)
        {
            ZoneModel? z = new ZoneModel().Query().Where("name", name).Where(q => parentId == null ? q.WhereNull("parent_id") : q.Where("parent_id", parentId)).FirstOrDefault<ZoneModel>();
            return z?.id;
        }

        /// <summary>
        /// Down does nothing, so rolling this migration back leaves the seeded owners and estates
        /// in place.
        /// </summary>
        public override void Down() { }
    }
}
