/*
 * Creates estate_social_network with required name, type, by and body columns. Up skips the work
 * when the table already exists, and Down drops it.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations
{
    [Migration(20251113091302)]
    public class AddEstateSocialNetworkTable : FluentMigrator.Migration
    {
        public override void Up()
        {
            if (Schema.Table("estate_social_network").Exists())
            {
                return;
            }

            // This table has no estate_id column, so its rows are not linked to an estate here.
            // The body column uses the database's own text type through AsCustom.
            Create.Table("estate_social_network")
                .WithColumn("id")
                .AsInt32()
                .PrimaryKey()
                .Identity()
                .WithColumn("name")
                .AsString()
                .WithColumn("type")
                .AsString()
                .WithColumn("by")
                .AsString()
                .WithColumn("body")
                .AsCustom("text");

        }

        public override void Down()
        {
            Delete.Table("estate_social_network");
        }
    }
}
