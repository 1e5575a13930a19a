/*
 * Creates estate_share, which holds estate_id and user_id pairs recording which users an estate is
 * shared with. Both columns are indexed, and a unique constraint covers the pair.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations
{
    /// <summary>
    /// Migration to create estate_share table for sharing estates with other users
    /// </summary>
    [Migration(20260101111212)]
    public class AddEstateShareTable : Migration
    {
        public override void Up()
        {
            if (Schema.Table("estate_share").Exists())
            {
                return;
            }

            Create.Table("estate_share")
                .WithColumn("id")
                .AsInt32()
                .PrimaryKey()
                .Identity()
                .WithColumn("estate_id")
                .AsInt64()
                .Indexed()
                .WithColumn("user_id")
                .AsInt64()
                .Indexed();

            // Because of the early return, this constraint is only created together with the
            // table. Once estate 5 is paired with user 9, a second row with that same pair is
            // rejected.
            Create.UniqueConstraint("estate_share_user_estate")
                .OnTable("estate_share")
                .Columns("estate_id", "user_id");
        }

        public override void Down()
        {
            // Dropping the table also removes its unique constraint.
            Delete.Table("estate_share");
        }
    }
}
