/*
 * A FluentMigrator migration whose Up and Down steps both leave the schema unchanged.
 */
using FluentMigrator;

namespace DalraVan.Modules.Core.Database
{
    public class AddTestMigrationTable : Migration
    {
        public override void Up()
        {
        }

        public override void Down()
        {

        }
    }
}
