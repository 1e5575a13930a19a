/*
 * Adds two demo teammates to an empty teammates table. Both rows belong to the current
 * Auth.userId. Their employment dates are relative to the moment the migration runs, 400 and 120
 * days back. The version, 20260907100006, sorts after the table migration and before the payment
 * seed, 20260907100008. That order lets the payment seed find these teammates.
 */
using DalraVan.Modules.Core;
using Modules.Login;
using Modules.Teammate.Model;
using SqlKata.Execution;

namespace Modules.Teammate.Migrations
{
    [FluentMigrator.Migration(20260907100006)]
    public class SeedDemoTeammateTable : FluentMigrator.Migration
    {
        public override void Up()
        {
            var model = new TeammateModel();

            // Any existing row, seeded or not, skips both inserts, so reruns never duplicate the
            // demo data.
            if (model.Query().Count<int>() > 0)
            {
                return;
            }

            // Seed only non-personal / demo data.
            model.Insert(new
            {
                user_id = Auth.userId,
                full_name = "امیر حسینی",
                name = "امیر",
                fmaily = "حسینی",
                national_code = "0025647891",
                mobile = "09121112233",
                phone = "02188445566",
                address = "تهران، سعادت‌آباد، خیابان علامه جنوبی",
                employee_type = "commission",
                employe_date = Carbon.Now().AddDays(-400),
                status = "start",
                description = "نمونه‌ی آموزشی: مشاور فروش، پورسانت ۳۰ درصد از کمیسیون.",
            });
            // The second teammate uses the "fixedsalary" type, while the first uses "commission".
            // The demo data thus covers both employee_type values.
            model.Insert(new
            {
                user_id = Auth.userId,
                full_name = "زهرا احمدی",
                name = "زهرا",
                fmaily = "احمدی",
                national_code = "0018745632",
                mobile = "09354445566",
                phone = "02177334455",
                address = "تهران، تهرانپارس، خیابان ۱۷۴ غربی",
                employee_type = "fixedsalary",
                employe_date = Carbon.Now().AddDays(-120),
                status = "start",
                description = "نمونه‌ی آموزشی: کارشناس دفتر، حقوق ثابت ماهانه.",
            });
        }

        /// <summary>
        /// Rolling back does nothing, so the demo teammates remain until the table migration's Down
        /// drops the table.
        /// </summary>
        public override void Down()
        {

        }

    }
}
