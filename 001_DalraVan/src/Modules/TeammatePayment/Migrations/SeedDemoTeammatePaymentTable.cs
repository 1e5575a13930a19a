/*
 * Adds two demo payments to an empty teammate_payments table. It pays the first two teammates
 * found and draws on the first bank account found. Its version, 20260907100008, sorts after the
 * teammate seed's 20260907100006, so the demo teammates already exist when it runs. Without any
 * teammate it inserts nothing.
 */
using System.Collections.Generic;
using System.Linq;
using DalraVan.Modules.Core;
using Modules.BankAccount.Model;
using Modules.Login;
using Modules.Teammate.Model;
using Modules.TeammatePayment.Model;
using SqlKata.Execution;

namespace Modules.TeammatePayment.Migrations
{
    [FluentMigrator.Migration(20260907100008)]
    public class SeedDemoTeammatePaymentTable : FluentMigrator.Migration
    {
        public override void Up()
        {
            var model = new TeammatePaymentModel();

            // Any existing payment row skips the whole seed, so reruns never duplicate the demo
            // payments.
            if (model.Query().Count<int>() > 0)
            {
                return;
            }

            // Limit(2) fetches at most two teammates, since only two payments are seeded.
            List<TeammateModel> teammates = new TeammateModel().Query().Limit(2).Get<TeammateModel>().ToList();
            if (teammates.Count == 0)
            {
                return;
            }

            TeammateModel first = teammates.First();
            // With only one teammate, both payments go to that teammate.
            TeammateModel second = teammates.Count > 1 ? teammates[1] : first;
            BankAccountModel bankAccount = new BankAccountModel().Query().FirstOrDefault<BankAccountModel>();
            // Without any bank account, both payments are stored with account_id 0, because the
            // column is not nullable.
            int accountId = bankAccount == null ? 0 : bankAccount.id;

            // 50,000,000 dated seven days back goes to the first teammate, and 18,000,000 dated
            // one day back goes to the second.
            model.Insert(new
            {
                user_id = Auth.userId,
                teammate_id = first.id,
                account_id = accountId,
                amount = 50000000,
                payment_date = Carbon.Now().AddDays(-7),
                description = "نمونه‌ی آموزشی: علی‌الحساب پورسانت فروش.",
            });
            model.Insert(new
            {
                user_id = Auth.userId,
                teammate_id = second.id,
                account_id = accountId,
                amount = 18000000,
                payment_date = Carbon.Now().AddDays(-1),
                description = "نمونه‌ی آموزشی: تسویه‌ی حقوق ماهانه.",
            });
        }

        /// <summary>
        /// Rolling back leaves the demo payments in place.
        /// </summary>
        public override void Down()
        {

        }

    }
}
