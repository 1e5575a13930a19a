/*
 * Adds a boolean archive flag to the estates table, defaulting to false.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations;

[Migration(20250806090811)]
public class AddEstateArchivedTable : Migration
{
    public override void Up()
    {
       

        // Existing estate rows also take false from the default.
        Alter.Table("estates")
            .AddColumn("is_archived")
            .AsBoolean()
            .WithDefaultValue(false);

    }


    public override void Down()
    {
    }
}
