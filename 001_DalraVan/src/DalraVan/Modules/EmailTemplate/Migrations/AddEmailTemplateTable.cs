/*
 * Creates the email_templates table, keyed by an identity id, with an indexed user_id, and drops
 * it on rollback.
 */
using FluentMigrator;

namespace DalraVan.Modules.EmailTemplate.Migrations;

[Migration(20250101010107)]
public class AddEmailTemplateTable : Migration
{
    public override void Up()
    {
        // If the table already exists, Up returns without creating it, yet Down still drops it.
        if (Schema.Table("email_templates").Exists())
            return;

        Create.Table("email_templates")
            .WithColumn("id").AsInt32().PrimaryKey().Identity()
            .WithColumn("user_id").AsInt64().Indexed()
            .WithColumn("name").AsString(255)
            .WithColumn("body").AsCustom("longtext").Nullable()
            .WithColumn("is_default").AsBoolean().WithDefaultValue(false);
    }

    public override void Down()
    {
        Delete.Table("email_templates");
    }
}
