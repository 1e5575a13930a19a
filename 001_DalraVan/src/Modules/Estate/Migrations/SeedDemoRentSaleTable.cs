/*
 * Seeds two demo rent contracts and two demo sale contracts, each followed by two customer rows
 * for its parties. seedRents and seedSales are independent, and each stops early if its table
 * already has rows, its template name is not found, or its estate code is missing. Contract form
 * values are built as key/value pairs with v and stored as a JSON array in vars. Each contract
 * uuid comes from nextUuid, which shares one counter across both tables. FluentMigrator runs
 * migrations in version order, so this one runs after SeedDemoEstateTable creates the estates it
 * looks up.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Model.Rent;
using DalraVan.Modules.Estate.Model.Sale;
using DalraVan.Modules.EmailTemplate.Model;
using Modules.Login;
using FluentMigrator;
using SqlKata.Execution;

namespace Modules.Estate.Migrations
{
    [Migration(20260907100012)]
    public class SeedDemoRentSaleTable : Migration
    {
        /// <summary>
        /// The starting value comes from CoreHelper.uniqueIdTen. The counter is never reset, so
        /// sale uuids continue upward from where the rent uuids stopped.
        /// </summary>
        private long uuidCounter = CoreHelper.uniqueIdTen();
        /// <summary>
        /// Skips every value already present in the given table, returns the first free one, and
        /// post-increments. For example, with the counter at 500 and 500 and 501 taken, it returns
        /// 502 and leaves the counter at 503.
        /// </summary>
        private long nextUuid(string table)
        {
            while (new DB().Query(table).Where("uuid", uuidCounter).Count<int>() > 0) uuidCounter++;
            return uuidCounter++;
        }

        /// <summary>
        /// Rents are seeded before sales, but neither step reads what the other writes.
        /// </summary>
        public override void Up() { seedRents(); seedSales(); }

        protected void seedRents()
        {
            RentModel model = new RentModel();
            if (model.Query().Count<int>() > 0) return;
            int template = templateId("اجاره نامه (پیشفرض)");
            // templateId returns 0 for a missing template, and that value is the signal to skip
            // seeding.
            if (template == 0) return;
            EstateModel? estate = estateByCode("1002");
            if (estate == null) return;

            // The first contract runs from two months ago to ten months ahead. The second, on the
            // next call, runs from eight months ago to four months ahead. Both are therefore
            // current on the seed date.
            rent(model, template, estate, Carbon.Now().AddMonths(-2), Carbon.Now().AddMonths(10), "تهران، تهرانپارس، خیابان ۱۹۶ شرقی، پلاک ۴۵، واحد ۲", "۷۸", 500000000, 12000000, 6000000, 6000000,
                "مریم", "کریمی", "09359876543", "0064128877", "الهام", "نوری", "09361112233", "0075412369", "نمونه\u200Cی آموزشی: قرارداد اجاره\u200Cی یک\u200Cساله، تخلیه در پایان مدت.");
            rent(model, template, estate, Carbon.Now().AddMonths(-8), Carbon.Now().AddMonths(4), "تهران، سعادت\u200Cآباد، خیابان بهزاد، پلاک ۱۲، واحد ۱", "۹۵", 800000000, 8000000, 5000000, 5000000,
                "رضا", "محمدی", "09121234567", "0079458213", "حامد", "شریفی", "09127894561", "0083217456", "نمونه\u200Cی آموزشی: رهن بالا و اجاره\u200Cی پایین، امکان تمدید با توافق طرفین.");
        }

        protected void seedSales()
        {
            SaleModel model = new SaleModel();
            if (model.Query().Count<int>() > 0) return;
            int template = templateId("مبایعه نامه (پیشفرض)");
            if (template == 0) return;
            EstateModel? estate = estateByCode("1001");
            if (estate == null) return;

            sale(model, template, estate, "تهران، سعادت\u200Cآباد، خیابان بهزاد، پلاک ۱۲، واحد ۳", "۱۲۰", 9600000000, 2000000000, 48000000, 48000000,
                "رضا", "محمدی", "09121234567", "0079458213", "سعید", "رستمی", "09123456789", "0068941235", "نمونه\u200Cی آموزشی: تنظیم سند یک ماه بعد از مبایعه\u200Cنامه در دفترخانه.");
            // This call passes the same estate (code "1001") as the first sale, with its own
            // address and area text.
            sale(model, template, estate, "تهران، تهرانپارس، خیابان ۱۹۶ شرقی، پلاک ۴۵، واحد ۴", "۷۸", 5400000000, 1000000000, 27000000, 27000000,
                "مریم", "کریمی", "09359876543", "0064128877", "نازنین", "قاسمی", "09354447788", "0091237845", "نمونه\u200Cی آموزشی: بخشی از ثمن طی چک و باقیمانده در زمان تنظیم سند.");
        }

        protected void rent(RentModel model, int templateId, EstateModel estate, DateTime startDate, DateTime endDate, string address, string area, double mortgage, double rentAmount, double commissionLessor, double commissionTenant,
            string lessorName, string lessorFamily, string lessorMobile, string lessorNationalCode, string tenantName, string tenantFamily, string tenantMobile, string tenantNationalCode, string note)
        {
            // Entries are serialized into vars in list order. Amounts are formatted with "0",
            // which gives whole numbers without grouping, so 500000000 becomes "500000000".
            List<object> sections = new()
            {
                v("ماده_2#ادرس", address), v("ماده_2#مساحت_(متر)", area), v("ماده_2#تعداد_اتاق", "۲"), v("ماده_2#دانگ_سند", "شش"), v("ماده_2#نوع_دانگ_سند", "آپارتمان مسکونی"),
                v("ماده_2#سند_بنام", lessorName + " " + lessorFamily), v("ماده_2#پلاک_ثبتی", "۴۵۲۱"), v("ماده_2#پلاک_ثبتی_(اصلی)", "۴۵۲۱"),
                v("ماده_2#پلاک_ثبتی_(فرعی)", "۱۸"), v("ماده_2#پلاک_ثبتی_(بخش)", "۱۱"), v("ماده_2#وضعیت_پارکینگ#YesNo", "1"), v("ماده_2#وضعیت_انباری#YesNo", "0"),
                v("ماده_2#وضعیت_تلفن#YesNo", "1"), v("ماده_2#وضعیت_شوفاژ#YesNo", "1"), v("ماده_2#وضعیت_کولر#YesNo", "1"), v("ماده_2#وضعیت_برق/آب/گاز#YesNo", "1"), v("ماده_3#تاریخ_شروع#date", Carbon.getDateTimeFormat(startDate)),
                v("ماده_3#تاریخ_پایان#date", Carbon.getDateTimeFormat(endDate)), v("ماده_3#مدت_بصورت_روز", "۳۶۵"), v("ماده_4#مبلغ _رهن_(ریال)#price", mortgage.ToString("0")),
                v("ماده_4#میزان_اجاره_بها_(ریال)#price", rentAmount.ToString("0")), v("ماده_4#مبلغ_قرار_ماهیانه_(ریال)#price", rentAmount.ToString("0")), v("ماده_4#بانک_رهن", "ملت"),
                v("ماده_4#شعبه _رهن", "سعادت\u200Cآباد"), v("ماده_4#واریز_به_نام", lessorName + " " + lessorFamily), v("ماده_4#واریز_نزد_بانک", "ملت"),
                v("ماده_5#تاریخ_تسلیم_مورد_اجاره_(ریال)#date", Carbon.getDateTimeFormat(startDate)), v("", note)
            };

            // final_amount is the sum of both commissions, for example 6,000,000 + 6,000,000 =
            // 12,000,000 for the first contract. rent_date holds the contract end date, plus a
            // Persian date-only copy.
            RentModel row = model.InsertGet<RentModel>(new
            {
                uuid = nextUuid("estate_rents"), user_id = Auth.userId, template_id = templateId, estate_id = estate.id, type_estate_id = estate.estate_type_estate_id,
                tenant_name = tenantName + " " + tenantFamily, estate_area = area, estate_address = address, mortgagerent_mortgage_amount = mortgage, mortgagerent_rent_amount = rentAmount,
                commission_lessor = commissionLessor, commission_tenant = commissionTenant, final_amount = commissionLessor + commissionTenant,
                created_at = Carbon.Now(), created_at_persian = Carbon.convertToPersionFormat(Carbon.Now()),
                rent_date = endDate, rent_date_persian = Carbon.convertToPersionOnlyDate(endDate),
                vars = JsonSerializer.Serialize(sections)
            });
            // Adds one lessor row and one tenant row, both linked by rent_id and both given the
            // contract address.
            customer(new RentCustomerModel(), "rent_id", row.id, "lessor", lessorName, lessorFamily, lessorMobile, lessorNationalCode, address);
            customer(new RentCustomerModel(), "rent_id", row.id, "tenant", tenantName, tenantFamily, tenantMobile, tenantNationalCode, address);
        }

        protected void sale(SaleModel model, int templateId, EstateModel estate, string address, string area, double amount, double paid, double commissionSeller, double commissionBuyer,
            string sellerName, string sellerFamily, string sellerMobile, string sellerNationalCode, string buyerName, string buyerFamily, string buyerMobile, string buyerNationalCode, string note)
        {
            // Derived values for the first sale: remaining price 9,600,000,000 − 2,000,000,000 =
            // 7,600,000,000; the toman cheque amount is 2,000,000,000 / 10 = 200,000,000; the
            // contract fee is 48,000,000 + 48,000,000 = 96,000,000.
            List<object> sections = new()
            {
                v("ماده_2#ادرس", address), v("ماده_2#مساحت_(مترمربع)", area), v("ماده_2#دانگ_سند", "شش"), v("ماده_2#نوع_دانگ_سند", "آپارتمان مسکونی"), v("ماده_2#پلاک_ثبتی", "۴۵۲۱"),
                v("ماده_2#قطعه", "۳"), v("ماده_2#واقع_در_بخش", "۱۱"), v("ماده_2#حوزه_ثبتی", "تهران"), v("ماده_2#وضعیت_پارکینگ#YesNo", "1"), v("ماده_2#وضعیت_انباری#YesNo", "1"),
                v("ماده_2#دارای_حق_اشتراک#YesNo", "1"), v("ماده_3#ثمن_مورد_معامله_به_طور_مقطوع_(ریال)#price", amount.ToString("0")), v("ماده_3#مبلغ_چک_(ریال)#price", paid.ToString("0")),
                v("ماده_3#مبلغ_چک_(تومان)#price", (paid / 10).ToString("0")), v("ماده_3#باقیمانده_ثمن_(ریال)#price", (amount - paid).ToString("0")), v("ماده_3#شماره_چک", "۷۴۵۸۹۶"),
                v("ماده_3#شعبه", "ملت - سعادت\u200Cآباد"), v("ماده_4#تاریخ_رجوع_تنظیم_سند#date", Carbon.getDateTimeFormat(Carbon.Now().AddMonths(1))), v("ماده_4#شماره_دفتر_اسناد_رسمی", "۲۱۴"),
                v("ماده_5#تاریخ_معامله#date", Carbon.getDateTimeFormat(Carbon.Now())), v("ماده_5#هزینه_خسارت_(ریال)#price", "500000000"),
                v("ماده_6#هزینه\u200Cهای_متقبل_(ریال)#price", "200000000"), v("ماده_6#هزینه_خسارت_هر_روز_تاخیر_فروشنده_(ریال)#price", "5000000"), v("ماده_6#هزینه_های_حق_الثبت_و_حق_التحریر_برعهده", "طرفین به\u200Cصورت مساوی"),
                v("", note), v("ماده_7#شهرستان", "تهران"), v("ماده_7#هزینه_قرارداد_(ریال)#price", (commissionSeller + commissionBuyer).ToString("0")), v("مادهـ8#تاریخ_ قرارداد#dateltr", Carbon.getDateTimeFormat(Carbon.Now()))
            };

            // Unlike rent rows, sale rows carry no contract date column. The dates live only
            // inside vars.
            SaleModel row = model.InsertGet<SaleModel>(new
            {
                uuid = nextUuid("estate_sales"), user_id = Auth.userId, template_id = templateId, estate_id = estate.id, type_estate_id = estate.estate_type_estate_id,
                buyer_name = buyerName + " " + buyerFamily, estate_area = area, estate_address = address, sale_amount = amount,
                commission_seller = commissionSeller, commission_buyer = commissionBuyer, final_amount = commissionSeller + commissionBuyer,
                created_at = Carbon.Now(), created_at_persian = Carbon.convertToPersionFormat(Carbon.Now()), vars = JsonSerializer.Serialize(sections)
            });
            // Adds one seller row and one buyer row, linked by sale_id.
            customer(new SaleCustomerModel(), "sale_id", row.id, "seller", sellerName, sellerFamily, sellerMobile, sellerNationalCode, address);
            customer(new SaleCustomerModel(), "sale_id", row.id, "buyer", buyerName, buyerFamily, buyerMobile, buyerNationalCode, address);
        }

        /// <summary>
        /// Serves both rent and sale customers by taking the model and the name of the foreign-key
        /// column. The national code is written to both code and national_code, while father,
        /// place_issue and phone are fixed demo values.
        /// </summary>
        protected void customer(BaseModel model, string foreignKey, int id, string type, string name, string family, string mobile, string nationalCode, string address)
        {
            model.Insert(new Dictionary<string, object?> { { foreignKey, id }, { "user_id", Auth.userId }, { "type", type }, { "name", name }, { "family", family }, { "full_name", name + " " + family },
                { "father", "علی" }, { "code", nationalCode }, { "place_issue", "تهران" }, { "national_code", nationalCode }, { "address", address }, { "phone", "02188223344" }, { "mobile", mobile }, { "is_national", true } });
        }

        /// <summary>
        /// JsonSerializer turns each pair into an object with "key" and "value" properties.
        /// </summary>
        protected object v(string key, string value) => new { key = key, value = value };

        /// <summary>
        /// Matches the template by exact name and returns 0 when it is not found.
        /// </summary>
        protected int templateId(string name)
        {
            DalraVan.Modules.EmailTemplate.Model.EmailTemplateModel? template = new DalraVan.Modules.EmailTemplate.Model.EmailTemplateModel().Query().Where("name", name).FirstOrDefault<DalraVan.Modules.EmailTemplate.Model.EmailTemplateModel>();
            return template?.id ?? 0;
        }

        /// <summary>
        /// Returns the first estate with that code, or null when there is none.
        /// </summary>
        protected EstateModel? estateByCode(string code) => new EstateModel().Query().Where("code", code).FirstOrDefault<EstateModel>();

        /// <summary>
        /// Down does nothing, so rollback leaves the seeded contracts and customers in place.
        /// </summary>
        public override void Down() { }
    }
}
