/*
 * Creates user_roles and user_permissions together. Each permission row points to a role through
 * role_id, and Down drops both tables.
 */
using FluentMigrator;

namespace Modules.Permission.Migrations
{
    [Migration(202501010101_27)]

    public class AddUserPermissionTable : Migration
    {
        public override void Up()
        {
            // Only user_roles is checked: if it already exists, user_permissions is not created
            // here, even when that table is missing.
            if (Schema.Table("user_roles").Exists())
            {

            }
            else
            {
                Create.Table("user_roles")
                    .WithColumn("id").AsInt32().PrimaryKey().Identity()
                    .WithColumn("name").AsString();

                Create.Table("user_permissions")
                    .WithColumn("id").AsInt32().PrimaryKey().Identity()
                    .WithColumn("role_id").AsInt32()
                    .WithColumn("permission").AsString();
            }
        }

        public override void Down()
        {
            Delete.Table("user_roles");
            Delete.Table("user_permissions");
        }
    }
}
