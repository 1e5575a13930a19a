/*
 * Converts estate_estate_area and estate_foundation to nullable doubles. On estates this is done
 * unconditionally; on customer_communications it is done only for each column that already exists
 * there.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations;

[Migration(20261004100001)]
public class FieldChangeAreaToDoubleTable : Migration
{
    public override void Up()
    {
        Alter.Table("estates")
            .AlterColumn("estate_estate_area").AsDouble().Nullable();

        Alter.Table("estates")
            .AlterColumn("estate_foundation").AsDouble().Nullable();

        // The Exists checks mean a column missing from customer_communications is skipped rather
        // than altered.
        if (Schema.Table("customer_communications").Column("estate_estate_area").Exists())
        {
            Alter.Table("customer_communications")
                .AlterColumn("estate_estate_area").AsDouble().Nullable();
        }

        if (Schema.Table("customer_communications").Column("estate_foundation").Exists())
        {
            Alter.Table("customer_communications")
                .AlterColumn("estate_foundation").AsDouble().Nullable();
        }
    }

    public override void Down()
    {
        
    }
}
