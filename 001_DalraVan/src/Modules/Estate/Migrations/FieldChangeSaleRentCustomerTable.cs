/*
 * Makes the personal-detail columns of estate_rent_customers and estate_sale_customers nullable
 * strings, then adds four legal-entity columns to each table. The two helper methods build an
 * alter-column expression already bound to one table, so each call only supplies the column name
 * and type. is_national serves as the marker for all four added columns: they are added together,
 * or not at all if is_national is already present.
 */
using System.Collections.Generic;
using FluentMigrator;
using FluentMigrator.Builders.Alter.Column;

namespace Modules.Estate.Migrations;

[Migration(20250909041002)]
public class FieldChangeSaleRentCustomerTable : Migration
{
    public override void Up()
    {
        // Each alteration restates the type as a plain string, so these columns take the
        // provider's default string length as well as becoming nullable.
        alterTRent("type").AsString().Nullable();
        alterTRent("name").AsString().Nullable();
        alterTRent("family").AsString().Nullable();
        alterTRent("full_name").AsString().Nullable();
        alterTRent("father").AsString().Nullable();
        alterTRent("code").AsString().Nullable();
        alterTRent("place_issue").AsString().Nullable();
        alterTRent("national_code").AsString().Nullable();
        alterTRent("address").AsString().Nullable();
        alterTRent("phone").AsString().Nullable();
        alterTRent("mobile").AsString().Nullable();
        
        alterTSale("type").AsString().Nullable();
        alterTSale("name").AsString().Nullable();
        alterTSale("family").AsString().Nullable();
        alterTSale("full_name").AsString().Nullable();
        alterTSale("father").AsString().Nullable();
        alterTSale("code").AsString().Nullable();
        alterTSale("place_issue").AsString().Nullable();
        alterTSale("national_code").AsString().Nullable();
        alterTSale("address").AsString().Nullable();
        alterTSale("phone").AsString().Nullable();
        alterTSale("mobile").AsString().Nullable();
        
        List<string> tableWho = new List<string>()
        {
            "estate_rent_customers",
            "estate_sale_customers"
        };

        foreach (string table in tableWho)
        {
            if (!Schema.Table(table).Column("is_national").Exists())
            {
                // The false default gives every existing customer row a value for is_national
                // without a separate update.
                Alter.Table(table).AddColumn("is_national").AsBoolean().WithDefaultValue(false);
                Alter.Table(table).AddColumn("company_name").AsString().Nullable();
                Alter.Table(table).AddColumn("registration_number").AsString().Nullable();
                Alter.Table(table).AddColumn("national_id").AsString().Nullable();
            }   
        }
    }

    /// <summary>
    /// Returns the type step of an alter-column expression on estate_rent_customers; the caller
    /// must still choose a type, as every call in Up does.
    /// </summary>
    protected IAlterColumnAsTypeOrInSchemaSyntax alterTRent(string col) => Alter.Column(col).OnTable("estate_rent_customers");
    protected IAlterColumnAsTypeOrInSchemaSyntax alterTSale(string col) => Alter.Column(col).OnTable("estate_sale_customers");

    public override void Down()
    {
        
    }
}
