/*
 * Adds a nullable, indexed partner_id to both the income and outcome tables after
 * AddAccountingTable has created them.
 */
using FluentMigrator;

namespace Modules.Accounting.Migrations
{
    [Migration(20241218030100)]
    public class FieldAddPartnerAccountingTable : Migration
    {

        public override void Up()
        {
            // Only the income table is checked; if it already has the column, the outcomes table
            // is left untouched too.
            if (Schema.Table("accounting_incomes").Column("partner_id").Exists())
            {
                return;
            }

            Alter.Table("accounting_incomes")
                .AddColumn("partner_id").AsInt64().Indexed().Nullable();

            Alter.Table("accounting_outcomes")
                .AddColumn("partner_id").AsInt64().Indexed().Nullable();
        }

        public override void Down()
        {
        }
    }
}
