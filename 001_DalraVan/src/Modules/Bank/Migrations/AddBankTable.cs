/*
 * Creates the banks table, which holds bank titles per user with an is_default flag that defaults
 * to false. Up returns early when the table already exists, and Down drops it.
 */
using DalraVan.Modules.Core;
using FluentMigrator;

namespace Modules.Bank.Migrations
{

    [Migration(20250101010101)]
    public class AddBankTable : Migration
    {
        public override void Up()
        {
            if (this.Schema.Table("banks").Exists()) { return; };

            Create.Table("banks")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("is_default").AsBoolean().WithDefaultValue(false)
                .WithColumn("title").AsString(255);
        }

        public override void Down()
        {
            Delete.Table("banks");
        }

    }
}
