/*
 * Creates the users table that Auth reads and writes, with role, full name, login name, mobile,
 * password and hint columns; Down drops it.
 */
using FluentMigrator;
using DalraVan.Modules.Core.Database;
using System;

namespace Modules.Login.Migrations
{
    [Migration(20250101010122)]
    public class AddUserTable : Migration
    {
        public override void Up()
        {
            // Returns early when the table already exists, so the migration also passes on a
            // database that has it.
            if (Schema.Table("users").Exists()) return;

            Create.Table("users")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("role_id").AsInt32().Nullable()
                .WithColumn("full_name").AsString()
                .WithColumn("username").AsString()
                .WithColumn("mobile").AsString().Nullable()
                .WithColumn("password").AsString()
                .WithColumn("password_hint").AsString().Nullable();
        }
        public override void Down()
        {
            Delete.Table("users");
        }
    }
}
