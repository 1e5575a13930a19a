/*
 * Creates a join table linking category ids to user ids, each pair at most once. Up skips
 * everything if the table exists, and Down drops it.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations;

[Migration(20260811100004)]
public class AddEstateCatShareTable : Migration
{
    public override void Up()
    {
        if (Schema.Table("estate_cat_share").Exists())
        {
            return;
        }

        Create.Table("estate_cat_share")
            .WithColumn("id")
            .AsInt32()
            .PrimaryKey()
            .Identity()
            .WithColumn("cat_id")
            .AsInt64()
            .Indexed()
            .WithColumn("user_id")
            .AsInt64()
            .Indexed();

        // A second row with the same cat_id and user_id pair is rejected.
        Create.UniqueConstraint("estate_cat_share_user_cat")
            .OnTable("estate_cat_share")
            .Columns("cat_id", "user_id");

    }


    public override void Down()
    {
        Delete.Table("estate_cat_share");
    }
}
