using DalraVan.Modules.Core;
using DalraVan.Modules.CustomerCommunication.Model;
using FluentMigrator;
using Modules.Login;
using SqlKata.Execution;

namespace Modules.CustomerCommunication.Migrations
{
    /// <summary>
    /// Runs after the core table migrations because the version number orders it later; it only
    /// adds sample follow-ups to a table that is still empty.
    /// </summary>
    [Migration(20260907100003)]
    public class SeedDemoCustomerCommunicationTable : Migration
    {
        public override void Up()
        {
            var CustomerCommunicationModel = new CustomerCommunicationModel();

            // Any existing row, demo or real, skips seeding, so rerunning this never duplicates
            // the examples.
            if (CustomerCommunicationModel.Query().Count<int>() > 0)
            {
                return;
            }

            // Each follow-up date is set relative to the moment the seed runs, so the first sample
            // falls due 60 days after install.
            CustomerCommunicationModel.Insert(new
            {
                user_id = Auth.userId,
                created_at = Carbon.Now(),
                name = "سعید رستمی",
                type = "sale",
                phone = "09123456789",
                follow_up_date = Carbon.Now().AddDays(60),
                is_purchased_via_app = true,
                amount_rent_min = 8000000000L,
                amount_buy_max = 11000000000L,
                user_share = 100,
                bedroom = 2,
                meterage = 10,
                need_document = true,
                need_parking = true,
                description = "نمونه‌ی آموزشی: دنبال آپارتمان دو خوابه در سعادت‌آباد یا شهرک غرب، پارکینگ الزامی."
            });

            CustomerCommunicationModel.Insert(new
            {
                user_id = Auth.userId,
                created_at = Carbon.Now(),
                name = "الهام نوری",
                type = "mortgage_rent",
                phone = "09361112233",
                follow_up_date = Carbon.Now().AddDays(30),
                is_purchased_via_app = true,
                deposit_max = 300000000,
                amount_rent_max = 600000000,
                bedroom = 75,
                meterage = 2,
                need_elevator = 15,
                need_document = true,
                description = "نمونه‌ی آموزشی: متقاضی رهن و اجاره در تهرانپارس، ودیعه تا ۶۰۰ میلیون، تحویل تا یک ماه دیگر."
            });
        }

        /// <summary>
        /// Down is empty, so rolling back leaves the sample rows in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
