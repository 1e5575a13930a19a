/*
 * Seeds two demo customer requests when the customer communication table is empty. One is a sale
 * request with a budget range and parking, and the other is a mortgage_rent request with
 * maximum_budget, mortgagerent_rent_amount_max and an elevator. Its version number places it just
 * before SeedDemoCheckTable.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.CustomerCommunication.Model;
using FluentMigrator;
using Modules.Login;
using SqlKata.Execution;

namespace Modules.CustomerCommunication.Migrations
{
    [Migration(20260907100003)]
    public class SeedDemoCustomerCommunicationTable : Migration
    {
        public override void Up()
        {
            var CustomerCommunicationModel = new CustomerCommunicationModel();

            if (CustomerCommunicationModel.Query().Count<int>() > 0)
            {
                return;
            }

            // Each anonymous object names only the columns its request type uses, so the two rows
            // set different fields; for example, only the sale row sets minimum_budget.
            CustomerCommunicationModel.Insert(new
            {
                user_id = Auth.userId,
                created_at = Carbon.Now(),
                name = "سعید رستمی",
                request_type = "sale",
                tel = "09123456789",
                date_end = Carbon.Now().AddDays(60),
                minimum_budget = 8000000000L,
                maximum_budget = 11000000000L,
                estate_number_sleeps = 2,
                estate_estate_area = 10,
                estate_has_parking = true,
                description = "نمونه‌ی آموزشی: دنبال آپارتمان دو خوابه در سعادت‌آباد یا شهرک غرب، پارکینگ الزامی."
            });

            CustomerCommunicationModel.Insert(new
            {
                user_id = Auth.userId,
                created_at = Carbon.Now(),
                name = "الهام نوری",
                request_type = "mortgage_rent",
                tel = "09361112233",
                date_end = Carbon.Now().AddDays(30),
                maximum_budget = 300000000,
                mortgagerent_rent_amount_max = 600000000,
                estate_estate_area = 75,
                estate_number_sleeps = 2,
                estate_has_elevator = true,
                description = "نمونه‌ی آموزشی: متقاضی رهن و اجاره در تهرانپارس، ودیعه تا ۶۰۰ میلیون، تحویل تا یک ماه دیگر."
            });
        }

        public override void Down()
        {
        }
    }
}
