/*
 * Seeds two demo checks when the checks table is empty. The first has type "1" and status "0" and
 * is due in 25 days; the second has type "0" and status "1" and was due 5 days ago. Both point at
 * one bank found by title, and this migration's version number orders it after the bank seed.
 */
using DalraVan.Modules.Core;
using FluentMigrator;
using Modules.Bank.Model;
using Modules.Check.Model;
using Modules.Login;
using SqlKata.Execution;

namespace Modules.Check.Migrations
{
    [Migration(20260907100004)]
    public class SeedDemoCheckTable : Migration
    {
        public override void Up()
        {
            var CheckModel = new CheckModel();
            SqlKata.Query CheckModelQuery = CheckModel.Query();



            if (CheckModelQuery.Count<int>() > 0)
            {
                return;
            }

            // When no bank has that title, the first bank row is used instead. If banks is empty,
            // both lookups give null and bankId becomes 0.
            var bankModel = new BankModel().Query().Where("title", "ملت").FirstOrDefault<BankModel>() ?? new BankModel().Query().FirstOrDefault<BankModel>();
            int bankId = bankModel == null ? 0 : bankModel.id;

            // The same CheckModel instance that ran the count performs both inserts. The type and
            // status strings match the codes CheckModel translates.
            CheckModel.Insert(new
            {
                user_id = Auth.userId,
                created_at = Carbon.Now(),
                type = "1",
                sender = "سعید رستمی",
                reciver = "دفتر املاک",
                bank_id = bankId,
                amount = 250000000,
                code = "۷۴۵۸۹۶",
                status = "0",
                end_date = Carbon.Now().AddDays(25),
                bank_account = "حساب جاری دفتر",
                description = "نمونه‌ی آموزشی: بابت کمیسیون فروش آپارتمان سعادت‌آباد (کد ۱۰۰۱)."
            });

            CheckModel.Insert(new
            {
                user_id = Auth.userId,
                created_at = Carbon.Now(),
                type = "0",
                sender = "دفتر املاک",
                reciver = "مریم کریمی",
                bank_id = bankId,
                amount = 80000000,
                code = "۹۱۲۳۴۵",
                status = "1",
                end_date = Carbon.Now().AddDays(-5),
                bank_account = "حساب جاری دفتر",
                description = "نمونه‌ی آموزشی: پرداخت سهم مالک بابت قرارداد اجاره تهرانپارس (کد ۱۰۰۲)."
            });
        }

        public override void Down()
        {

        }
    }
}
