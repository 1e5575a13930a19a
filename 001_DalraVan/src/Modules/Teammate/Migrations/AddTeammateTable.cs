/*
 * Defines the FluentMigrator migration that creates the teammates table and removes it on
 * rollback. FluentMigrator runs migrations in order of the numeric version in the attribute. This
 * migration's version, 20250101010134, sorts before the seed migration's 20260907100006, so the
 * table exists before the seed rows are added. Up leaves a table that already exists untouched.
 */
using FluentMigrator;

namespace Modules.Teammate.Migrations
{
    [Migration(20250101010134)]
    public class AddTeammateTable : Migration
    {
        public override void Up()
        {
            // If the table already exists, Up returns at once. A rerun therefore does not fail,
            // but it also applies none of the column definitions below to the existing table.
            if (Schema.Table("teammates").Exists())
            {
                return;
            }

            // id is a 32-bit identity key. user_id and reminder_id are indexed 64-bit columns, and
            // reminder_id may be null for a teammate with no reminder. employe_date is stored as a
            // string of up to 255 characters, like the other text fields.
            Create.Table("teammates")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("reminder_id").AsInt64().Nullable().Indexed()
                .WithColumn("full_name").AsString(255)
                .WithColumn("name").AsString(255)
                .WithColumn("fmaily").AsString(255).Nullable()
                .WithColumn("national_code").AsString(255).Nullable()
                .WithColumn("mobile").AsString(255).Nullable()
                .WithColumn("phone").AsString(255).Nullable()
                .WithColumn("address").AsString(255).Nullable()
                .WithColumn("employee_type").AsString(255).Nullable()
                .WithColumn("employe_date").AsString(255).Nullable()
                .WithColumn("status").AsString(255).Nullable()
                .WithColumn("payment_type").AsString(255).Nullable()
                .WithColumn("description").AsString(255).Nullable();
        }

        /// <summary>
        /// Dropping the table also drops every row in it, including seeded data.
        /// </summary>
        public override void Down()
        {
            Delete.Table("teammates");
        }
    }
}
