/*
 * Adds nullable Persian-date string columns and a nullable double final_amount to estate_rents and
 * estate_sales. Unlike the grouped checks in other migrations, each column has its own existence
 * check, so a database holding only some of them gets just the missing ones. Down is empty, so
 * rollback keeps every column.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations
{

    [Migration(20260224095403)]
    public class FieldAddDatePersianRentSaleTable : Migration
    {
        public override void Up()
        {
            
            if (!Schema.Table("estate_rents").Column("created_at_persian").Exists())
            { 
                Alter.Table("estate_rents").AddColumn("created_at_persian").AsString().Nullable(); 
            }

            // rent_date_persian goes only on estate_rents; estate_sales gets created_at_persian
            // alone.
            if (!Schema.Table("estate_rents").Column("rent_date_persian").Exists())
            { 
                Alter.Table("estate_rents").AddColumn("rent_date_persian").AsString().Nullable(); 
            }

            if (!Schema.Table("estate_sales").Column("created_at_persian").Exists())
            {
                Alter.Table("estate_sales").AddColumn("created_at_persian").AsString().Nullable();
            }



            if (!Schema.Table("estate_rents").Column("final_amount").Exists())
            {
                Alter.Table("estate_rents").AddColumn("final_amount").AsDouble().Nullable();
            }


            if (!Schema.Table("estate_sales").Column("final_amount").Exists())
            {
                Alter.Table("estate_sales").AddColumn("final_amount").AsDouble().Nullable();
            }
        }
        public override void Down()
        {
          
        }
    }
}
