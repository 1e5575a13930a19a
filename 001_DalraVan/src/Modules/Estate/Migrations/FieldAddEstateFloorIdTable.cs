/*
 * Adds a nullable Int32 estate_floor_id column to estates if it is missing; Down is empty, so the
 * column stays after rollback.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations
{
    /// <summary>تبلیغ: ستون طبقه</summary>
    [Migration(20260811100001)]
    public class FieldAddEstateFloorIdTable : Migration
    {
        public override void Up()
        {
            if (Schema.Table("estates").Column("estate_floor_id").Exists())
            {
            }
            else
            {
                // The column is nullable, so existing estates rows need no value.
                Alter.Table("estates").AddColumn("estate_floor_id").AsInt32().Nullable();
            }
        }
        public override void Down()
        {
        }
    }
}
