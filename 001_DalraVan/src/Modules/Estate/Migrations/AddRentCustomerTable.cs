/*
 * Creates estate_rent_customers, keyed by an identity id and indexed on user_id and rent_id, and
 * drops it on rollback; a table that already exists is left unchanged.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations
{
    [Migration(20250101010116)]
    public class AddRentCustomerTable : Migration
    {
        public override void Up()
        {

            if (Schema.Table("estate_rent_customers").Exists())
                return;

            // Every string column below is added without Nullable and without a length, so each
            // row needs a value for all of them, and the column size falls back to the database
            // provider's default.
            Create.Table("estate_rent_customers")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("rent_id").AsInt64().Indexed()
                .WithColumn("type").AsString()
                .WithColumn("name").AsString()
                .WithColumn("family").AsString()
                .WithColumn("full_name").AsString()
                .WithColumn("father").AsString()
                .WithColumn("code").AsString()
                .WithColumn("place_issue").AsString()
                .WithColumn("national_code").AsString()
                .WithColumn("address").AsString()
                .WithColumn("phone").AsString()
                .WithColumn("mobile").AsString()
                ;
        }

        public override void Down()
        {
            Delete.Table("estate_rent_customers");
        }
    }
}
