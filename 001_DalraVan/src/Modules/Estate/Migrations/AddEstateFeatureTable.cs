/*
 * Creates a table that records, for each estate_id and item_id pair, whether the item is checked.
 * Up skips an existing table, and Down drops it.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations;

[Migration(20250101010110)]
public class AddEstateFeatureTable : Migration
{
    public override void Up()
    {
        if (Schema.Table("estate_features").Exists())
        {
            return;
        }

        Create.Table("estate_features")
            .WithColumn("id")
            .AsInt32()
            .PrimaryKey()
            .Identity()
            .WithColumn("estate_id")
            .AsInt64()
            .Indexed()
            .WithColumn("item_id")
            .AsInt64()
            .Indexed()
            .WithColumn("is_checked")
            .AsBoolean()
            .Indexed()
            .Nullable();
    }

    public override void Down()
    {
        Delete.Table("estate_features");
    }
}
