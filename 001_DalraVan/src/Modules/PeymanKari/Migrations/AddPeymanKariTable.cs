/*
 * Moves the peyman_kari schema to a single layout. If peyman_kari exists, nothing changes. If the
 * older peyman_kari_users table exists, its data moves to peyman_kari, and the items' link column
 * becomes peyman_kari_id. Otherwise the four tables are created fresh.
 */
using DalraVan.Modules.Core.Database;
using FluentMigrator;

namespace Modules.PeymanKari.Migrations
{
    [Migration(202507141100_37)]
    public class AddPeymanKariTable : Migration
    {
        public override void Up()
        {

            // Checking the target name first means a database that has already been migrated skips
            // every branch below.
            if (Schema.Table("peyman_kari").Exists())
            { }
            else
            if (Schema.Table("peyman_kari_users").Exists()) {
                // On a network database the table is renamed in place, and the item column
                // peyman_kari_user_id is renamed to peyman_kari_id.
                if (DB.isNetwork)
                {
                   Rename.Table("peyman_kari_users").To("peyman_kari");
                   Rename.Column("peyman_kari_user_id").OnTable("peyman_kari_items").To("peyman_kari_id");
                }
                else
                {
                    // Off the network database, SELECT INTO builds peyman_kari as a copy of the
                    // old table's rows, and the old table is dropped only after that.
                    Execute.Sql("SELECT * INTO peyman_kari FROM peyman_kari_users;");
                    Execute.Sql("DROP TABLE peyman_kari_users;");

                    // The new column must be nullable so it can be added to rows that already
                    // exist before any value is copied into it.
                    Alter.Table("peyman_kari_items")
                    .AddColumn("peyman_kari_id").AsInt32().Nullable();

                    // Ids are copied before the old column is deleted; reversing these steps would
                    // lose every item's link to its peyman_kari row.
                    Execute.Sql("UPDATE peyman_kari_items SET peyman_kari_id = peyman_kari_user_id;");

                    Delete.Column("peyman_kari_user_id").FromTable("peyman_kari_items");
                }

            }
            else
            {
                // Fresh install: the main table starts each amount at 0, and only name is
                // required.
                Create.Table("peyman_kari")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("name").AsString()
                .WithColumn("dic").AsString().Nullable()
                .WithColumn("phone").AsString().Nullable()
                .WithColumn("mobile").AsString().Nullable()
                .WithColumn("address").AsString().Nullable()
                .WithColumn("status").AsInt16().Nullable()
                .WithColumn("amount").AsDouble().WithDefaultValue(0);


                Create.Table("peyman_kari_cats")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("name").AsString();

                // Each item points to peyman_kari, peyman_kari_cats and a bank account through
                // plain integer columns. fee defaults to 0, while amount has no default and must
                // be given.
                Create.Table("peyman_kari_items")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("name").AsString().Nullable()
                .WithColumn("dic").AsString().Nullable()
                .WithColumn("amount").AsDouble()
                .WithColumn("fee").AsDouble().WithDefaultValue(0)
                .WithColumn("action").AsInt32()
                .WithColumn("type").AsInt32()
                .WithColumn("created_at").AsDateTime().Nullable()
                .WithColumn("bank_account_id").AsInt32()
                .WithColumn("peyman_kari_id").AsInt32()
                .WithColumn("peyman_kari_cat_id").AsInt32();

                // Files point to their item through item_id.
                Create.Table("peyman_kari_files")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("item_id").AsInt32()
                .WithColumn("path").AsString().Nullable();

            }
        }

        /// <summary>
        /// Rollback is a no-op, so neither the created tables nor the renames are undone.
        /// </summary>
        public override void Down()
        {
        }
    }
}
