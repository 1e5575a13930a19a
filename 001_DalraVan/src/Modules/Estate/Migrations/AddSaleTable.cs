/*
 * Creates the sales schema: an estate_sales header table, estate_sale_vars with per-sale
 * key/label/type/value rows, and estate_sale_customers holding party details per sale. Up branches
 * on whether estate_sales already exists. If it does, only addFieldV1 runs. If not, all three
 * tables are created and then addFieldV1 adds six nullable summary columns to estate_sales. Down
 * drops all three tables.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations
{

    /// <summary>
    /// FluentMigrator runs migrations in ascending order of this version and records each applied
    /// version, so each class in this folder needs its own unique number.
    /// </summary>
    [Migration(20250902031002)]
    public class AddSaleTable : Migration
    {
        public override void Up()
        {

            // On an existing estate_sales table only the column additions run; estate_sale_vars
            // and estate_sale_customers are not created in this branch.
            if (Schema.Table("estate_sales").Exists())
            {
                addFieldV1();
            }
            else
            {
                Create.Table("estate_sales")
                    .WithColumn("id").AsInt32().PrimaryKey().Identity()
                    .WithColumn("user_id").AsInt64().Indexed()
                    .WithColumn("template_id").AsInt64().Indexed()
                    .WithColumn("estate_id").AsInt64().Indexed();

                // Each row links to one sale through sale_id and holds one named variable; value
                // uses the database text type so its length is not capped like a plain string
                // column.
                Create.Table("estate_sale_vars")
                    .WithColumn("id").AsInt32().PrimaryKey().Identity()
                    .WithColumn("sale_id").AsInt64().Indexed()
                    .WithColumn("key").AsString().Indexed()
                    .WithColumn("label").AsString()
                    .WithColumn("type").AsString()
                    .WithColumn("value").AsCustom("text");

                Create.Table("estate_sale_customers")
                    .WithColumn("id").AsInt32().PrimaryKey().Identity()
                    .WithColumn("user_id").AsInt64().Indexed()
                    .WithColumn("sale_id").AsInt64().Indexed()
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



                addFieldV1();
            }
        }

        public void addFieldV1()
        {
            // Only buyer_name is checked, so the six columns are handled as a set: if buyer_name
            // exists, none of them are added.
            if (!Schema.Table("estate_sales").Column("buyer_name").Exists())
            {
                Alter.Table("estate_sales").AddColumn("created_at").AsDateTime().Nullable();
                Alter.Table("estate_sales").AddColumn("buyer_name").AsString().Nullable();
                Alter.Table("estate_sales").AddColumn("estate_area").AsString().Nullable();
                Alter.Table("estate_sales").AddColumn("estate_address").AsString().Nullable();
                Alter.Table("estate_sales").AddColumn("sale_amount").AsDouble().Nullable();
                Alter.Table("estate_sales").AddColumn("type_estate_id").AsInt32().Nullable();
            }
        }
        public override void Down()
        {
            // Dropping estate_sales also removes the columns added by addFieldV1.
            Delete.Table("estate_sales");
            Delete.Table("estate_sale_vars");
            Delete.Table("estate_sale_customers");
        }
    }
}
