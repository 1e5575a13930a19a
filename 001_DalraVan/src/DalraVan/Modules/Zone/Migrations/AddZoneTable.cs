/*
 * Creates the zone table once, with an identity id, an indexed nullable parent_id linking a zone
 * to its parent, and a name; Down drops the table.
 */
using FluentMigrator;

namespace DalraVan.Modules.Zone.Migrations;

[Migration(20250101010137, TransactionBehavior.Default)]
public class AddZoneTable : Migration
{
    public override void Down()
    {
        Delete.Table("zone");
    }
    public override void Up()
    {
        if (Schema.Table("zone").Exists()) return;

        Create.Table("zone")
            .WithColumn("id").AsInt32().PrimaryKey().Identity()
            .WithColumn("parent_id").AsInt32().Nullable().Indexed()
            .WithColumn("name").AsString(255);
    }
}
