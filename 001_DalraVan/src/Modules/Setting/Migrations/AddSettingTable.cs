/*
 * Creates the per-user settings table of key and text value pairs, skipping creation if it already
 * exists; rollback drops it.
 */
using FluentMigrator;

namespace Modules.Setting.Migrations
{
    [Migration(20250101010133)]
    public class AddSettingTable : Migration
    {
        public override void Up()
        {
            if (Schema.Table("settings").Exists())
            {
                    return;
            }

            // key is indexed for lookups, while value may be null.
            Create.Table("settings")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("key").AsString(255).Indexed()
                .WithColumn("value").AsCustom("text").Nullable();
        }

        public override void Down()
        {
            Delete.Table("settings");
        }
    }
}
