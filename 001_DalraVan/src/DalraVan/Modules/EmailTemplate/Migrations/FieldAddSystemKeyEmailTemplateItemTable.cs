/*
 * Adds a nullable system_key string column to email_template_items; the existence check lets Up
 * run again without failing, and existing rows hold null.
 */
using FluentMigrator;

namespace DalraVan.Modules.EmailTemplate.Migrations;

[Migration(20251027022020)]
public class FieldAddSystemKeyEmailTemplateItemTable : Migration
{
    public override void Up()
    {
        if (Schema.Table("email_template_items").Column("system_key").Exists())
            return;

        Alter.Table("email_template_items")
            .AddColumn("system_key").AsString().Nullable();
    }

    public override void Down()
    {
    }
}
