/*
 * Creates the schema for bulk SMS. It adds tables for contact groups and their members, for
 * campaigns with progress counters, and for a blacklist of numbers, then adds campaign and name
 * columns to the existing sms table. FluentMigrator runs Up when migrating forward and Down when
 * rolling back, ordering migrations by the attribute's number.
 */
using FluentMigrator;

namespace DalraVan.Modules.Notification.Migrations
{
    /// <summary>
    /// FluentMigrator records this number once the migration is applied, so changing it makes the
    /// migration look new and run again.
    /// </summary>
    [Migration(20260927100001)]
    public class AddSmsBulkTables : Migration
    {
        public override void Up()
        {
            // source_key and filter_json are nullable because only dynamic groups read them, as
            // SmsGroupModel.recipients shows.
            Create.Table("sms_groups")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("title").AsString()
                .WithColumn("type").AsString() // static | dynamic
                .WithColumn("source_key").AsString().Nullable()
                .WithColumn("filter_json").AsCustom("text").Nullable()
                .WithColumn("created_at").AsDateTime();

            // group_id refers to sms_groups by value only, with no foreign key declared, so member
            // rows are removed by model code rather than by the database.
            Create.Table("sms_group_members")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("group_id").AsInt32()
                .WithColumn("source_key").AsString().Nullable()
                .WithColumn("source_id").AsInt32().Nullable()
                .WithColumn("name").AsString().Nullable()
                .WithColumn("mobile").AsString();

            Create.Table("sms_campaigns")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("title").AsString()
                .WithColumn("body").AsCustom("text")
                .WithColumn("recipients_json").AsCustom("text").Nullable()
                .WithColumn("status").AsInt32()
                .WithColumn("total").AsInt32().WithDefaultValue(0)
                .WithColumn("sent").AsInt32().WithDefaultValue(0)
                .WithColumn("failed").AsInt32().WithDefaultValue(0)
                .WithColumn("scheduled_at").AsDateTime().Nullable()
                .WithColumn("created_at").AsDateTime();

            Create.Table("sms_blacklist")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("mobile").AsString()
                .WithColumn("created_at").AsDateTime();

            // The existence checks let Up run against an sms table that already has these columns
            // without failing on a duplicate column.
            if (!Schema.Table("sms").Column("campaign_id").Exists())
                Alter.Table("sms").AddColumn("campaign_id").AsInt32().Nullable();

            if (!Schema.Table("sms").Column("name").Exists())
                Alter.Table("sms").AddColumn("name").AsString().Nullable();
        }

        public override void Down()
        {
            // Drops the four tables that Up creates.
            Delete.Table("sms_groups");
            Delete.Table("sms_group_members");
            Delete.Table("sms_campaigns");
            Delete.Table("sms_blacklist");
        }
    }
}
