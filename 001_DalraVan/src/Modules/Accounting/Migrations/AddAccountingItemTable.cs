/*
 * Creates accounting_items, which holds the income and outcome columns plus partner_id and an
 * indexed type_accounting string, so one row can store either kind of entry.
 */
using FluentMigrator;

namespace Modules.Accounting.Migrations
{
    [Migration(20250418051000)]
    public class AddAccountingItemTable : Migration
    {

        public override void Up()
        {
            // The key is a 32-bit identity, while the four reference columns are 64-bit and
            // indexed; only partner_id, date, wage and description may be null.
            Create.Table("accounting_items")
            .WithColumn("id").AsInt32().PrimaryKey().Identity()
            .WithColumn("user_id").AsInt64().Indexed()
            .WithColumn("cat_id").AsInt64().Indexed()
            .WithColumn("partner_id").AsInt64().Indexed().Nullable()
            .WithColumn("account_id").AsInt64().Indexed()
            .WithColumn("name").AsString(255)
            .WithColumn("qty").AsInt64()
            .WithColumn("amount").AsDouble()
            .WithColumn("final_amount").AsDouble()
            .WithColumn("pay_type").AsString(255)
            .WithColumn("type_accounting").AsString(255).Indexed()
            .WithColumn("date").AsDateTime().Nullable()
            .WithColumn("wage").AsDouble().Nullable()
            .WithColumn("description").AsCustom("text").Nullable();
        }

        public override void Down()
        {
        }
    }
}
