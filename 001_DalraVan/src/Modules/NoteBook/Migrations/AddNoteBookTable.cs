/*
 * Creates three notebook tables for groups, categories and items, where categories point at a
 * group through group_id and items carry both cat_id and group_id; Down drops all three.
 */
using FluentMigrator;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Core;


namespace Modules.NoteBook.Migrations
{
    [Migration(20250101010139)]
    public class AddNoteBookTable : Migration
    {
        public override void Up()
        {
            // Only notebook_groups is checked: when it exists, none of the three tables is
            // created.
            if (Schema.Table("notebook_groups").Exists()) return;

            Create.Table("notebook_groups")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("title").AsString(255)
                .WithColumn("dic").AsString();

            Create.Table("notebook_cats")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("group_id").AsInt64().Indexed()
                .WithColumn("title").AsString(255);

            // NoteBookGroup counts and deletes items by their own group_id directly, without going
            // through categories.
            Create.Table("notebook_items")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("cat_id").AsInt64().Indexed()
                .WithColumn("group_id").AsInt64().Indexed()
                .WithColumn("title").AsString(255)
                .WithColumn("body").AsCustom("Text")
                .WithColumn("date").AsDateTime();
        }
        public override void Down()
        {
            Delete.Table("notebook_groups");
            Delete.Table("notebook_cats");
            Delete.Table("notebook_items");
        }
    }
}
