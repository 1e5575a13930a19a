/*
 * Adds two flags to the zone table, is_hidden and is_custom, plus a nullable custom_name; both
 * flags default to false, so existing rows stay visible and non-custom. Down changes nothing.
 */
using FluentMigrator;

namespace DalraVan.Modules.Zone.Migrations;

[Migration(20260811100003, TransactionBehavior.Default)]
public class FieldAddZoneManageTable : Migration
{
    public override void Up()
    {
        // Each column is checked on its own, so on a partly altered table only the missing columns
        // are added.
        if (!Schema.Table("zone").Column("is_hidden").Exists()) {
            Alter.Table("zone")
                .AddColumn("is_hidden").AsBoolean().WithDefaultValue(false);
        }

        if (!Schema.Table("zone").Column("is_custom").Exists())
        {
            Alter.Table("zone")
                .AddColumn("is_custom").AsBoolean().WithDefaultValue(false);
        }

        if (!Schema.Table("zone").Column("custom_name").Exists())
        {
            Alter.Table("zone")
                .AddColumn("custom_name").AsString(255).Nullable();
        }
    }

    public override void Down()
    {
    }
}
