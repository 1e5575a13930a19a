/*
 * Adds a nullable font string column to email_templates unless it already exists; rows already
 * stored get null in it.
 */
using FluentMigrator;

namespace DalraVan.Modules.EmailTemplate.Migrations;

[Migration(20261005120000)]
public class FieldAddFontEmailTemplateTable : Migration
{
    public override void Up()
    {
        if (Schema.Table("email_templates").Column("font").Exists())
            return;
            
        Alter.Table("email_templates")
            .AddColumn("font").AsString().Nullable();
    }

    public override void Down()
    {
    }
}
