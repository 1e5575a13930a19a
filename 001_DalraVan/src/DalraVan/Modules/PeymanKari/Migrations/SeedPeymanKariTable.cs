/*
 * Inserts a single default category when the category table is empty, so that items have a
 * category to point to. If any category already exists it does nothing, and Down undoes nothing.
 */
using FluentMigrator;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.PeymanKari.Model;
using SqlKata;
using SqlKata.Execution;

namespace DalraVan.Modules.PeymanKari.Migrations
{
    [Migration(20250908122629, TransactionBehavior.None)]
    public class SeedPeymanKariTable : Migration
    {
        public override void Up()
        {
            var catCount = new PaymanKariCatModel().Query().Count<int>();
            if (catCount > 0)
            {
                return;
            }
            new PaymanKariCatModel().Insert(new
            {
                name = "عمومی"
            });
        }

        public override void Down()
        {
        }
    }
}
