/*
 * Creates the estate_owners table when it is absent and drops it on rollback. FluentMigrator runs
 * Up and Down in the order set by the version number on the attribute.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations
{
    [Migration(20250101010115)]
    public class AddOwnerTable : Migration
    {
        public override void Up()
        {

            // Returning early on an existing table lets Up run against a database that already has
            // it without failing.
            if (Schema.Table("estate_owners").Exists())
                return;

            Create.Table("estate_owners")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("name").AsString(255)
                .WithColumn("mobile").AsString(255).Nullable()
                .WithColumn("tel").AsString(255).Nullable()
                .WithColumn("national_code").AsString(255).Nullable()
                .WithColumn("address").AsCustom("text").Nullable();
        }

        public override void Down()
        {
            Delete.Table("estate_owners");
        }
    }

}
