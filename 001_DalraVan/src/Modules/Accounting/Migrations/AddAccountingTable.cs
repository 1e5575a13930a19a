/*
 * Creates the income and outcome category tables and their matching item tables in one step, and
 * drops all four on rollback. Category rows carry an optional parent_id, so categories can nest.
 * Its version number is below that of FieldAddPartnerAccountingTable, so FluentMigrator applies it
 * first and the partner column is added to tables that already exist.
 */
using FluentMigrator;

namespace Modules.Accounting.Migrations
{
    [Migration(20241218020100)]
    public class AddAccountingTable : Migration
    {

        public override void Up()
        {
            // Only the income category table is checked; if it exists, the method returns before
            // any table is created, so the four tables are treated as created together or not at
            // all.
            if (Schema.Table("accounting_income_cat").Exists())
            {
                return;
            }

            // income cat
            Create.Table("accounting_income_cat")
            .WithColumn("id").AsInt32().PrimaryKey().Identity()
            .WithColumn("user_id").AsInt64().Indexed()
            .WithColumn("parent_id").AsInt64().Indexed().Nullable()
            .WithColumn("name").AsString(255);


            // income
            Create.Table("accounting_incomes")
            .WithColumn("id").AsInt32().PrimaryKey().Identity()
            .WithColumn("user_id").AsInt64().Indexed()
            .WithColumn("cat_id").AsInt64().Indexed()
            .WithColumn("account_id").AsInt64().Indexed()
            .WithColumn("name").AsString(255)
            .WithColumn("qty").AsInt64()
            .WithColumn("amount").AsDouble()
            .WithColumn("final_amount").AsDouble()
            .WithColumn("pay_type").AsString(255)
            .WithColumn("date").AsDateTime().Nullable()
            .WithColumn("wage").AsDouble().Nullable()
            .WithColumn("description").AsCustom("text").Nullable();

            // outcome cat
            Create.Table("accounting_outcome_cat")
            .WithColumn("id").AsInt32().PrimaryKey().Identity()
            .WithColumn("user_id").AsInt64().Indexed()
            .WithColumn("parent_id").AsInt64().Indexed().Nullable()
            .WithColumn("name").AsString(255);


            // outcome
            Create.Table("accounting_outcomes")
            .WithColumn("id").AsInt32().PrimaryKey().Identity()
            .WithColumn("user_id").AsInt64().Indexed()
            .WithColumn("cat_id").AsInt64().Indexed()
            .WithColumn("account_id").AsInt64().Indexed()
            .WithColumn("name").AsString(255)
            .WithColumn("qty").AsInt64()
            .WithColumn("amount").AsDouble()
            .WithColumn("final_amount").AsDouble()
            .WithColumn("pay_type").AsString(255)
            .WithColumn("date").AsDateTime().Nullable()
            .WithColumn("wage").AsDouble().Nullable()
            .WithColumn("description").AsCustom("text").Nullable();
        }

        public override void Down()
        {
            // Each item table is dropped before its category table; no foreign keys are declared,
            // so no constraint forces this order.
            Delete.Table("accounting_incomes");
            Delete.Table("accounting_income_cat");

            Delete.Table("accounting_outcomes");
            Delete.Table("accounting_outcome_cat");
        }
    }
}
