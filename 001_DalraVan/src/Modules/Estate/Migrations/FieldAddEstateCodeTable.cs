/*
 * Adds a nullable, indexed string code column to estates when it is missing; Down leaves the
 * schema unchanged.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations
{

    [Migration(20251019100501)]
    public class FieldAddEstateCodeTable : Migration
    {
        public override void Up()
        {
            if (Schema.Table("estates").Column("code").Exists())
            {

            }
            else
            {
                // Indexed() creates an index along with the column, so lookups by code can use it.
                Alter.Table("estates").AddColumn("code").AsString().Nullable().Indexed();
            }



        }
        public override void Down()
        {
          
        }
    }
}
