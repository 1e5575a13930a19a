/*
 * Creates the bank_accounts table with an indexed user_id, an optional description, a double cash
 * balance and a title. Up is skipped when the table exists, and Down drops it.
 */
using DalraVan.Modules.Core;
using FluentMigrator;
using SqlKata.Execution;

namespace Modules.BankAccount.Migrations
{
    [Migration(20250101010103)]
    public class AddBankAccountTable : Migration
    {
        public override void Up()
        {
            if (this.Schema.Table("bank_accounts").Exists()) { return; };

            Create.Table("bank_accounts")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("description").AsString(255).Nullable()
                .WithColumn("cash").AsDouble()
                .WithColumn("title").AsString(255);
        }

        public override void Down()
        {
            Delete.Table("bank_accounts");
        }

    }
}
