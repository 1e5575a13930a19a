/*
 * Adds nullable zone id, zone label and city label columns to the divars table, so existing rows
 * keep nulls in them.
 */
using FluentMigrator;

namespace Modules.EstateSubscription.Migrations;

[Migration(20260524092820)]
public class FieldAddZoneDivarTable : Migration
{
    public override void Up()
    {

        this.Alter.Table("divars")
            .AddColumn("zone_id").AsInt64().Nullable();
        
        this.Alter.Table("divars")
            .AddColumn("zone_label").AsString().Nullable();

        this.Alter.Table("divars")
            .AddColumn("city_label").AsString().Nullable();

    }
    public override void Down()
    {

    }
}
