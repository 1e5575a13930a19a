/*
 * Inserts three estate categories, each with a name and a display color. Only the first is flagged
 * is_default, which is the row SeedDemoEstateTable picks first for its demo listings.
 */
using DalraVan.Modules.Estate.Model.Estate;

using FluentMigrator;

namespace Modules.Estate.Migrations
{
    [Migration(20250917085217)]
    public class SeedEstateCatTable : Migration
    {

        public override void Up()
        {
            addFieldV1();
        }

        public void addFieldV1(){
          new EstateCatModel().Insert(new{
                name = "پیشفرض",
                color = "#DCF1F8",
                is_default = true
            });
          new EstateCatModel().Insert(new{
                name = "فروش فوری",
                color = "#FF0000",
                is_default = false
            });
          new EstateCatModel().Insert(new{
                name = "قیمت مناسب",
                color = "#FF9800",
                is_default = false
            });
        }
        /// <summary>
        /// Down does nothing, so rolling back keeps the categories.
        /// </summary>
        public override void Down()
        {
        }
    }
}
