/*
 * Creates a table of files tied to estates by estate_id, storing each file's type, path and name.
 * Up skips an existing table, and Down drops it.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations;

[Migration(20250101010111)]
public class AddEstateFileTable : Migration
{
    public override void Up()
    {
        if (Schema.Table("estate_files").Exists())
        {
            return;
        }

        Create.Table("estate_files")
            .WithColumn("id")
            .AsInt32()
            .PrimaryKey()
            .Identity()
            .WithColumn("estate_id")
            .AsInt64()
            .Indexed()
            .WithColumn("type")
            .AsString()
            .WithColumn("path")
            .AsString()
            .WithColumn("name")
            .AsString();
    }

    public override void Down()
    {
        Delete.Table("estate_files");
    }
}
