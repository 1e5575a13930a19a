/*
 * FluentMigrator migration that creates the api_tokens table: one row per issued token, holding
 * the user id, a token of up to 128 characters, and an optional device name and timestamps.
 */
using FluentMigrator;

namespace DalraVan.Modules.RestApi.Migrations
{
    /// <summary>
    /// Table of API tokens issued to devices.
    /// </summary>
    [Migration(20260713100001)]
    public class AddApiTokenTable : Migration
    {
        public override void Up()
        {
            // Returning early lets the migration run on a database that already has the table.
            if (Schema.Table("api_tokens").Exists())
                return;

            Create.Table("api_tokens")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("token").AsString(128).Indexed()
                .WithColumn("device").AsString(255).Nullable()
                .WithColumn("created_at").AsDateTime().Nullable()
                .WithColumn("last_used_at").AsDateTime().Nullable();
        }

        public override void Down()
        {
            // Dropped unconditionally, with all stored tokens.
            Delete.Table("api_tokens");
        }
    }
}
