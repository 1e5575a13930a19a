/*
 * Adds a nullable, unique 64-bit integer uuid column to both the estate_sales and estate_rents
 * tables in one step.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations;

[Migration(20260316114301)]
public class FieldAddUuidRentSaleTable : Migration
{
    public override void Up()
    {
        Alter.Table("estate_sales").AddColumn("uuid").AsInt64().Unique().Nullable();
        Alter.Table("estate_rents").AddColumn("uuid").AsInt64().Unique().Nullable();

    }

    public override void Down()
    {
        
    }
}
