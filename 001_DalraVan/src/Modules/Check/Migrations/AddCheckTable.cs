/*
 * Creates the checks table, which records each check's parties, bank, amount, code, status, due
 * date and account text for a user. Up returns when the table exists, and Down drops it.
 */
using DalraVan.Modules.Core;
using FluentMigrator;

namespace Modules.Check.Migrations
{
    [Migration(20250101010105)]
    public class AddCheckTable : Migration
    {
        public override void Up()
        {
            if (this.Schema.Table("checks").Exists()) { return; };

            Create.Table("checks")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("created_at").AsDateTime()

                .WithColumn("type").AsString(255) // شخص، مشتری
                .WithColumn("sender").AsString(255).Nullable()
                .WithColumn("reciver").AsString(255).Nullable()
                .WithColumn("bank_id").AsInt64().Indexed()
                .WithColumn("amount").AsDouble().Nullable()
                .WithColumn("code").AsString(255)

                .WithColumn("status").AsString(255) // پاس نشده، پاس شده، برگشتی
                .WithColumn("end_date").AsDate().Nullable()
                .WithColumn("bank_account").AsString(255).Nullable()
                .WithColumn("description").AsString(255).Nullable();
        }

        public override void Down()
        {
            Delete.Table("checks");
        }
    }
}
