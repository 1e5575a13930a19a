/*
 * Adds a nullable estate_custom_notes column to estates once; Down does nothing.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations
{
    [Migration(20261005100001)]
    public class FieldAddEstateCustomNotesTable : Migration
    {
        public override void Up()
        {
            // The text type lets notes exceed the length of a plain string column.
            if (!Schema.Table("estates").Column("estate_custom_notes").Exists())
                Alter.Table("estates").AddColumn("estate_custom_notes").AsCustom("text").Nullable();
        }

        public override void Down() { }
    }
}
