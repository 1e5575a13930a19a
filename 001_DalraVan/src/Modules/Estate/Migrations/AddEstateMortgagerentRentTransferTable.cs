/*
 * Creates estate_mortgagerent_rent_transfer, whose rows pair an estate id with an item id. Up
 * skips the work when the table already exists, and Down drops it.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations
{
    /// <summary>
    /// Migration to create estate_mortgagerent_rent_transfer table
    /// </summary>
    [Migration(20250101010113)]
    public class AddEstateMortgagerentRentTransferTable : Migration
    {
        public override void Up()
        {
            if (Schema.Table("estate_mortgagerent_rent_transfer").Exists())
            {
                return;
            }

            // item_id is stored as a string and has no index, unlike estate_id. Both columns are
            // NOT NULL.
            Create.Table("estate_mortgagerent_rent_transfer")
                .WithColumn("id")
                .AsInt32()
                .PrimaryKey()
                .Identity()
                .WithColumn("estate_id")
                .AsInt64()
                .Indexed()
                .WithColumn("item_id")
                .AsString();
        }

        public override void Down()
        {
            Delete.Table("estate_mortgagerent_rent_transfer");
        }
    }
}
