/*
 * Creates the email_template_items table on upgrade and drops it on rollback; the version in the
 * attribute sets its place in FluentMigrator's run order.
 */
using FluentMigrator;

namespace DalraVan.Modules.EmailTemplate.Migrations;

[Migration(20251026043501)]
public class AddEmailTemplateItemTable : Migration
{
    public override void Up()
    {
        if (Schema.Table("email_template_items").Exists())
            return;

        Create.Table("email_template_items")
            .WithColumn("id").AsInt32().PrimaryKey().Identity()
            .WithColumn("email_template_id").AsInt32()
            .WithColumn("order").AsInt64().WithDefaultValue(99)
            .WithColumn("name").AsString(255)
            .WithColumn("body").AsCustom("longtext").Nullable();
    }

    public override void Down()
    {
        Delete.Table("email_template_items");
    }
}
