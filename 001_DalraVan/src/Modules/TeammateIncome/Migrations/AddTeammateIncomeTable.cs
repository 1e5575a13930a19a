/*
 * Defines the FluentMigrator migration that creates the teammate_incomes table, keyed by an
 * identity id. Each row points to a teammate through the indexed teammate_id. Its version,
 * 20250101010135, sorts right after the teammates table.
 */
using FluentMigrator;

namespace Modules.TeammateIncome.Migrations
{
    [Migration(20250101010135)]
    public class AddTeammateIncomeTable : Migration
    {
        public override void Up()
        {
            // An existing table is left unchanged, so reruns do not fail.
            if (Schema.Table("teammate_incomes").Exists())
            {
                return;
            }

            Create.Table("teammate_incomes")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("teammate_id").AsInt64().Indexed()
                .WithColumn("income_type").AsString(255)
                .WithColumn("percent").AsDouble().Nullable()
                .WithColumn("amount").AsDouble().Nullable()
                .WithColumn("income_date").AsDateTime().Nullable()
                .WithColumn("description").AsString(255).Nullable();
        }

        public override void Down()
        {
            Delete.Table("teammate_incomes");
        }
    }
}
