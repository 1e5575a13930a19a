/*
 * Prefixes every stored template item's body with a heading: the item's name as a bold, size-14
 * StyledSpanToken, serialized to JSON inside [[...]] and followed by a newline.
 */
using DalraVan.Modules.EmailTemplate.Classes;
using DalraVan.Modules.EmailTemplate.Model;
using FluentMigrator;
using SqlKata.Execution;

using System.Text.Json;

namespace DalraVan.Modules.EmailTemplate.Migrations;

[Migration(20251103100402)]
public class SeedTitleEmailTemplateTable : Migration
{
    public override void Up()
    {
        addTemps();
    }

    protected void addTemps()
    {
        var items = new EmailTemplateItemModel().Query().Get<EmailTemplateItemModel>();

        foreach (var item in items)
        {
            var strJson = JsonSerializer.Serialize(new StyledSpanToken()
            {
                text = item.name,
                bold = true,
                fontSize = 14
            });

            // An item named "ماده 7" ends up with "[[{...}]]\n" followed by its previous body.
            item.body = "[[" + strJson + "]]\n" + item.body;
            item.save<EmailTemplateItemModel>();
        }
    }

    public override void Down()
    {
    }
}
