/*
 * Adds a nullable string column named type to email_templates when it is missing; template rows
 * already stored get null in it.
 */
using FluentMigrator;

namespace DalraVan.Modules.EmailTemplate.Migrations;

[Migration(20251027022027)]
public class FieldAddTypeEmailTemplateTable : Migration
{
    public override void Up()
    {
        if (Schema.Table("email_templates").Column("type").Exists())
            return;

        Alter.Table("email_templates")
            .AddColumn("type").AsString().Nullable();
    }

    public override void Down()
    {
    }
}
