/*
 * Adds nullable double commission columns, one per party, to estate_sales (seller, buyer) and to
 * estate_rents (lessor, tenant); Down does nothing, so a rollback leaves them in place.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations
{

    [Migration(20250908122519)]
    public class FieldAddCommissionRentSaleTable : Migration
    {
        public override void Up()
        {
            
            // This single check on estate_sales also decides the estate_rents columns; if
            // commission_seller exists, none of the four are added.
            if (Schema.Table("estate_sales").Column("commission_seller").Exists())
            { 

            }
            else
            {
                Alter.Table("estate_sales").AddColumn("commission_seller").AsDouble().Nullable();
                Alter.Table("estate_sales").AddColumn("commission_buyer").AsDouble().Nullable();

                Alter.Table("estate_rents").AddColumn("commission_lessor").AsDouble().Nullable();
                Alter.Table("estate_rents").AddColumn("commission_tenant").AsDouble().Nullable();

            }



        }
        public override void Down()
        {
          
        }
    }
}
