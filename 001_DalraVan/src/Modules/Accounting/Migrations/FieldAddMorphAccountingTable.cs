/*
 * Adds nullable, indexed morph_id and morph_type columns to accounting_items; its higher version
 * number makes it run after that table is created.
 */
using FluentMigrator;

namespace Modules.Accounting.Migrations
{
    [Migration(20251130100601)]
    public class FieldAddMorphAccountingTable : Migration
    {

        public override void Up()
        {
            // An existing morph_id skips both additions.
            if (Schema.Table("accounting_items").Column("morph_id").Exists())
            {
                return;
            }

            Alter.Table("accounting_items")
                .AddColumn("morph_id").AsInt64().Indexed().Nullable();

            Alter.Table("accounting_items")
                .AddColumn("morph_type").AsString().Indexed().Nullable();
        }

        public override void Down()
        {
        }
    }
}
