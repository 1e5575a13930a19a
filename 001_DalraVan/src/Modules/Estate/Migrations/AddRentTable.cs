/*
 * Sets up the estate_rents table and its key/value companion estate_rent_vars, then brings
 * estate_rents up to the current column set through addFieldV1. Up takes one of two paths: a fresh
 * database gets both tables created before the extra columns are added, while a database that
 * already has estate_rents only gets the columns it lacks.
 */
using FluentMigrator;
using FluentMigrator.Runner;
using System;

namespace Modules.Estate.Migrations
{

    [Migration(20250904030401)]
    public class AddRentTable : Migration
    {

        public override void Up()
        {
            // On this path estate_rent_vars is neither created nor checked.
            if (Schema.Table("estate_rents").Exists())
            {
                addFieldV1();
                return;
            }

            Create.Table("estate_rents")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("template_id").AsInt64().Indexed()
                .WithColumn("estate_id").AsInt64().Indexed().Nullable()
                ;

            Create.Table("estate_rent_vars")
           .WithColumn("id").AsInt32().PrimaryKey().Identity()
           .WithColumn("rent_id").AsInt64().Indexed()
                 .WithColumn("key").AsString().Indexed()
                 .WithColumn("label").AsString()
                 .WithColumn("type").AsString()
                 .WithColumn("value").AsCustom("text")
                 ;

            addFieldV1();

        }
        public void addFieldV1(){
      // tenant_name stands as the marker for all seven columns in this block: if it exists, the
      // other six are taken as present and are not checked.
      if (!Schema.Table("estate_rents").Column("tenant_name").Exists())
            {
                Alter.Table("estate_rents").AddColumn("created_at").AsDateTime().Nullable();

                Alter.Table("estate_rents").AddColumn("tenant_name").AsString().Nullable();

                Alter.Table("estate_rents").AddColumn("estate_area").AsString().Nullable();

                Alter.Table("estate_rents").AddColumn("estate_address").AsString().Nullable();

                Alter.Table("estate_rents").AddColumn("mortgagerent_mortgage_amount").AsDouble().Nullable();

                Alter.Table("estate_rents").AddColumn("mortgagerent_rent_amount").AsDouble().Nullable();

                Alter.Table("estate_rents").AddColumn("type_estate_id").AsInt32().Nullable();


            }

            // Because rent_date is checked on its own, a table that already has tenant_name still
            // gains rent_date.
            if (!Schema.Table("estate_rents").Column("rent_date").Exists())
            {
                Alter.Table("estate_rents").AddColumn("rent_date").AsDateTime().Nullable();
            }

        }
        public override void Down()
        {
            Delete.Table("estate_rents");
            Delete.Table("estate_rent_vars");
        }
    }
}
