/*
 * Inserts two sample accounting items, one income and one expense, but only when the accounting
 * item table is empty. Both rows use the first category and the first bank account found, falling
 * back to 0 when either table has no rows. Each carries qty 1, wage 0 and a final_amount equal to
 * its amount, and the two are dated 10 and 5 days before the run.
 */
using DalraVan.Modules.Accounting.Model;
using DalraVan.Modules.Core;

using FluentMigrator;

using Modules.BankAccount.Model;
using Modules.Login;

using SqlKata.Execution;

namespace Modules.Accounting.Migrations;

[Migration(20260907100009)]
public class SeedDemoAccountingItemTable : Migration
{
    public override void Up()
    {
        AccountingItemModel model = new AccountingItemModel();

        // Any existing item, demo or real, skips the whole seed, so running it against a populated
        // table adds nothing.
        if (model.Query().Count<int>() > 0)
            return;

        // The same category id serves both the income sample and the expense sample.
        int? inCatId = new AccountingCatModel().Query().FirstOrDefault<AccountingCatModel>()?.id;
        int? accountId = new BankAccountModel().Query().FirstOrDefault<BankAccountModel>()?.id;

        // نمونه‌ی واریز به حساب
        model.Insert(new
        {
            user_id = Auth.userId,
            cat_id = inCatId ?? 0,
            account_id = accountId ?? 0,
            name = "کمیسیون فروش آپارتمان سعادت‌آباد",
            qty = 1,
            amount = 250000000,
            final_amount = 250000000,
            pay_type = "cash",
            type_accounting = "in",
            date = Carbon.Now().AddDays(-10),
            wage = 0,
            description = "نمونه‌ی آموزشی: کمیسیون دریافتی بابت فایل کد ۱۰۰۱."
        });

        // نمونه‌ی هزینه
        model.Insert(new
        {
            user_id = Auth.userId,
            cat_id = inCatId ?? 0,
            account_id = accountId ?? 0,
            name = "اجاره‌ی دفتر - مهر",
            qty = 1,
            amount = 45000000,
            final_amount = 45000000,
            pay_type = "card_to_card",
            type_accounting = "out",
            date = Carbon.Now().AddDays(-5),
            wage = 0,
            description = "نمونه‌ی آموزشی: هزینه‌ی ماهانه‌ی اجاره‌ی دفتر."
        });
    }

    /// <summary>
    /// Down is empty, so a rollback keeps the sample rows.
    /// </summary>
    public override void Down()
    {
    }
}
