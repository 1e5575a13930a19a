/*
 * Adds a nullable longtext vars column to estate_sales and estate_rents, which
 * SeedAddVarRentSaleTable later fills with serialized key/value JSON.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations;

[Migration(20251103055301)]
public class FieldAddVarRentSaleTable : Migration
{
    public override void Up()
    {
        Alter.Table("estate_sales").AddColumn("vars").AsCustom("longtext").Nullable();
        Alter.Table("estate_rents").AddColumn("vars").AsCustom("longtext").Nullable();
    }

    public override void Down()
    {
        
    }
}
