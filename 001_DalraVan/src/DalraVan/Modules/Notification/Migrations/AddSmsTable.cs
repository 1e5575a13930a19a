/*
 * Migration that creates the sms table, with one row per message holding mobile, body, an optional
 * integer status, optional error text and a creation time; Down drops the table.
 */
using FluentMigrator;
using System;

namespace DalraVan.Modules.Notification.Migrations
{
    [Migration(20251117093301)]
    public class AddSmsTable : FluentMigrator.Migration
    {
        public override void Up()
        {
            Create.Table("sms")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("mobile").AsString()
                .WithColumn("body").AsCustom("text")
                .WithColumn("status").AsInt32().Nullable()
                .WithColumn("error").AsCustom("text").Nullable()
                .WithColumn("created_at").AsDateTime();
        }

        public override void Down()
        {
            Delete.Table("sms");
        }
    }
}
