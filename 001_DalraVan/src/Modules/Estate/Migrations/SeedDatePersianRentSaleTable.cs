/*
 * Fills created_at_persian on every rent and sale, and rent_date_persian on rents, using Carbon's
 * conversion helpers on the stored dates. Each row is saved right after its conversion.
 */
using System.Collections.Generic;
using System.Text.Json;
using FluentMigrator;
using SqlKata.Execution;
using DalraVan.Modules.Core;
using DalraVan.Modules.Estate.Model.Rent;
using DalraVan.Modules.Estate.Model.Sale;

namespace Modules.Estate.Migrations
{
    [Migration(20260524100403)]
    public class SeedDatePersianRentSaleTable : Migration
    {
        public override void Up()
        {
            IEnumerable<RentModel> rents = new RentModel().Query().Get<RentModel>();

            foreach (RentModel rent in rents)
            {
                // Every row is rewritten, so rerunning recomputes the values from the current
                // dates.
                rent.created_at_persian = Carbon.convertToPersionFormat(rent.created_at);

                // rent_date is nullable; a rent without one keeps whatever rent_date_persian it
                // already had.
                if (rent.rent_date is not null)
                {
                    rent.rent_date_persian = Carbon.convertToPersionOnlyDate(rent.rent_date.Value);
                }
                rent.save<RentModel>();
            }

            IEnumerable<SaleModel> sales = new SaleModel().Query().Get<SaleModel>();

            foreach (SaleModel sale in sales)
            {
                // Sales only get created_at_persian; no other date field of theirs is converted
                // here.
                sale.created_at_persian = Carbon.convertToPersionFormat(sale.created_at);
                sale.save<SaleModel>();
            }
        }

        public override void Down()
        {
            
        }
    }
}
