/*
 * Creates enumeration groups, each with a user_id, name and key, and their items, which link to a
 * group by group_id and carry delete and default flags. Up returns early if the group table
 * exists, without checking the item table, and Down drops both.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations;

[Migration(20250101010109)]
public class AddEstateEnumTable : Migration
{
    public override void Up()
    {
        if (Schema.Table("estate_enum_groups").Exists())
        {
            return;
        }

        Create.Table("estate_enum_groups")
            .WithColumn("id")
            .AsInt32()
            .PrimaryKey()
            .Identity()
            .WithColumn("user_id")
            .AsInt64()
            .Indexed()
            .WithColumn("name")
            .AsString(255)
            .WithColumn("key")
            .AsString(255);


        Create.Table("estate_enum_items")
            .WithColumn("id")
            .AsInt32()
            .PrimaryKey()
            .Identity()
            .WithColumn("group_id")
            .AsInt32()
            .WithColumn("is_delete")
            .AsBoolean()
            .WithDefaultValue(false)
            .WithColumn("is_default")
            .AsBoolean()
            .WithDefaultValue(false)
            .WithColumn("name")
            .AsString(255);

    }

    public override void Down()
    {
        Delete.Table("estate_enum_groups");
        Delete.Table("estate_enum_items");
    }
}
