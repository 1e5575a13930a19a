/*
 * Seeds two demo contracting projects, each with one floor, one person and one ledger item, linked
 * together through the ids returned on insert. It does nothing if any project row already exists.
 * The category id and bank account id come from the first existing row of each table, or 0 if that
 * table is empty. Down is empty, so rolling back leaves the seeded rows in place.
 */
using FluentMigrator;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.PeymanKari.Model;
using SqlKata;
using SqlKata.Execution;

namespace DalraVan.Modules.PeymanKari.Migrations
{
    /// <summary>
    /// FluentMigrator applies migrations in ascending version order, so this runs after
    /// SeedPeymanKariTable (20250908122629), whose category row the category lookup below then
    /// normally finds. TransactionBehavior.None runs this migration outside a migration
    /// transaction.
    /// </summary>
    [Migration(20260907100011, TransactionBehavior.None)]
    public class SeedDemoPeymanKariTable : Migration
    {
        public override void Up()
        {
            // Any existing project row counts as existing data and skips the whole seed, which
            // makes a rerun do nothing.
            var existing = new PaymanKariModel().Query().Count<int>();
            if (existing > 0)
            {
                return;
            }

            var catSample = new PaymanKariCatModel().Query().FirstOrDefault<PaymanKariCatModel>();
            // Falls back to 0 when no category exists; the bank id below works the same way.
            int catId = catSample == null ? 0 : catSample.id;
            var bankSample = new global::Modules.BankAccount.Model.BankAccountModel().Query().FirstOrDefault<global::Modules.BankAccount.Model.BankAccountModel>();
            int bankId = bankSample == null ? 0 : bankSample.id;

            // InsertGet returns the inserted row as a model, and its id links the floors, people
            // and items below.
            var project1 = new PaymanKariModel().InsertGet<PaymanKariModel>(new
            {
                name = "پروژه‌ی ساختمان نیلوفر",
                dic = "نمونه‌ی آموزشی: ساختمان ۵ طبقه، ۱۰ واحد، سعادت‌آباد.",
                phone = "02188112233",
                mobile = "09121234567",
                address = "تهران، سعادت‌آباد، خیابان نیلوفر، پلاک ۸",
                status = 0,
                amount = 0,
            });
            var project2 = new PaymanKariModel().InsertGet<PaymanKariModel>(new
            {
                name = "پروژه‌ی بازسازی واحد تهرانپارس",
                dic = "نمونه‌ی آموزشی: بازسازی کامل یک واحد ۷۵ متری.",
                phone = "02177445566",
                mobile = "09359876543",
                address = "تهران، تهرانپارس، خیابان ۱۹۶ شرقی، پلاک ۴۵",
                status = 0,
                amount = 0,
            });
            var floor1 = new PaymanKariFloorModel().InsertGet<PaymanKariFloorModel>(new { peyman_kari_id = project1.id, name = "طبقه اول" });
            var floor2 = new PaymanKariFloorModel().InsertGet<PaymanKariFloorModel>(new { peyman_kari_id = project2.id, name = "طبقه همکف" });

            // Each person points at a project and at a floor of that same project.
            var pepole1 = new PaymanKariPepoleModel().InsertGet<PaymanKariPepoleModel>(new
            {
                peyman_kari_id = project1.id,
                peyman_kari_floor_id = floor1.id,
                name = "حسن مرادی",
                national_code = "0053217894",
                mobile = "09127778899",
                date_start = Core.Carbon.Now().AddDays(-60),
                dic = "نمونه‌ی آموزشی: مالک واحد ۱ پروژه‌ی نیلوفر.",
            });
            var pepole2 = new PaymanKariPepoleModel().InsertGet<PaymanKariPepoleModel>(new
            {
                peyman_kari_id = project2.id,
                peyman_kari_floor_id = floor2.id,
                name = "نگار صادقی",
                national_code = "0091234567",
                mobile = "09363334455",
                date_start = Core.Carbon.Now().AddDays(-30),
                dic = "نمونه‌ی آموزشی: کارفرمای پروژه‌ی بازسازی تهرانپارس.",
            });

            // One instance serves for both inserts, because Insert takes its column values from
            // the anonymous object and not from the instance's properties.
            var item = new PaymanKariItemModel();
            item.Insert(new
            {
                peyman_kari_id = project1.id,
                peyman_kari_pepole_id = pepole1.id,
                peyman_kari_cat_id = catId,
                bank_account_id = bankId,
                name = "پیش‌پرداخت مصالح",
                dic = "نمونه‌ی آموزشی: پرداخت بابت خرید مصالح مرحله‌ی اول.",
                amount = 350_000_000,
                fee = 0,
                type = 1,
                action = 1,
                created_at = Core.Carbon.Now().AddDays(-20),
            });
            item.Insert(new
            {
                peyman_kari_id = project2.id,
                peyman_kari_pepole_id = pepole2.id,
                peyman_kari_cat_id = catId,
                bank_account_id = bankId,
                name = "دریافت از کارفرما",
                dic = "نمونه‌ی آموزشی: دریافت مرحله‌ی اول قرارداد بازسازی.",
                amount = 200_000_000,
                fee = 0,
                type = 2,
                action = 2,
                created_at = Core.Carbon.Now().AddDays(-6),
            });
        }

        /// <summary>
        /// Left empty: rolling back removes none of the seeded rows.
        /// </summary>
        public override void Down()
        {
        }
    }
}
