/*
 * Creates the estate category table with a name, a color and delete and default flags, then adds a
 * cat_id column to estates to hold a category id.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations;

[Migration(20250916051710)]
public class AddEstateCatTable : Migration
{
    public override void Up()
    {
        if (Schema.Table("estate_cats").Exists())
        {
            return;
        }

        Create.Table("estate_cats")
            .WithColumn("id")
            .AsInt32()
            .PrimaryKey()
            .Identity()
            .WithColumn("is_delete")
            .AsBoolean()
            .WithDefaultValue(false)
            .WithColumn("is_default")
            .AsBoolean()
            .WithDefaultValue(false)
            .WithColumn("name")
            .AsString(255)
            .WithColumn("color")
            .AsString(255);

        // This is nullable so existing estates need no category, and it is skipped too when
        // estate_cats already exists.
        Alter.Table("estates")
            .AddColumn("cat_id")
            .AsInt64()
            .Nullable();

    }

    public override void Down()
    {
        
    }
}
