/*
 * Adds a nullable string date_birth column to estate_rent_customers and estate_sale_customers.
 * Each table is checked first, so an existing column is left alone.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations;

[Migration(20250908122527)]
public class FieldDateBirthCustomerTable : Migration
{
    public override void Up()
    {
        if (!Schema.Table("estate_rent_customers").Column("date_birth").Exists())
        {
            Alter.Table("estate_rent_customers").AddColumn("date_birth").AsString().Nullable();
        }
        
        if (!Schema.Table("estate_sale_customers").Column("date_birth").Exists())
        {
            Alter.Table("estate_sale_customers").AddColumn("date_birth").AsString().Nullable();
        }
    }

    public override void Down()
    {
        
    }
}
