/*
 * Backfills the summary columns of every sale and saves each one. The estate type comes from its
 * estate, the buyer name from its customers, and the address, area and amount from its key/value
 * variable rows.
 */
using System;
using DalraVan.Modules.Core;
using DalraVan.Modules.Estate.Model.Sale;
using DalraVan.Modules.Estate.Model.Rent;
using FluentMigrator;
using Dapper;
using Humanizer;
using SqlKata;
using SqlKata.Execution;

namespace Modules.Estate.Migrations
{
    [Migration(20260601114303)]
    public class SeedSaleTable : Migration
    {
        public override void Up()
        {
            addFieldV1();
        }


        public void addFieldV1()
        {
            var q = new SaleModel().Query();
            foreach (SaleModel mod in q.Get<SaleModel>())
            {
                // Runs one query per sale, and the three lookups below then search the loaded rows
                // in memory.
                var c = new SaleVarModel().Query().Where("sale_id", mod.id);
                var sales = c.Get<SaleVarModel>();
                if (mod.estate != null && mod.estate.estate_type_estate_id.HasValue)
                    mod.type_estate_id = mod.estate.estate_type_estate_id.Value;
                var buyers = mod.customers();
                // A sale with no customers keeps its buyer_name; with customers but none of type
                // buyer it gets an empty string.
                if (buyers.Count() != 0)
                    mod.buyer_name = buyers.Where(i => i.type == "buyer").Select(i => i.full_name).FirstOrDefault() ?? "";
                // Only a sale stored before created_at existed gets the time this migration runs;
                // the others keep their own creation time.
                if (mod.created_at == default)
                    mod.created_at = Carbon.Now();
                // Address and area become null when no row has the matching key.
                mod.estate_address = sales.Where(i => i.key == "ماده_2#ادرس").Select(i => i.value).FirstOrDefault();
                mod.estate_area = sales.Where(i => i.key == "ماده_2#مساحت_(مترمربع)").Select(i => i.value).FirstOrDefault();
                // A missing or non-numeric amount makes Parse throw; the empty catch leaves
                // sale_amount unchanged, and the sale is still saved.
                try
                {
                    mod.sale_amount = double.Parse(sales.Where(i => i.key == "ماده_3#ثمن_مورد_معامله_به_طور_مقطوع_(ریال)#price").Select(i => i.value).FirstOrDefault());
                }
                catch
                {
                }
                mod.save<SaleModel>();
            }
        }

        /// <summary>
        /// Rollback leaves the backfilled values in place.
        /// </summary>
        public override void Down()
        {
        }
    }
}
