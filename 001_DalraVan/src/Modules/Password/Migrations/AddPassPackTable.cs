/*
 * Two migrations for pass_pack. The first creates the table if it is absent: password and
 * description may be null, and description uses the database's own text type. The second is a seed
 * migration with a larger version number, so it runs after the table exists. It inserts two sample
 * rows for the logged-in user, but only when the table has no rows at all.
 */
using DalraVan.Modules.Password.Model;
using Dapper;
using FluentMigrator;
using SqlKata.Execution;

namespace Modules.Password.Migrations {
    [Migration(202501010101_26)]
    public class AddPassPackTable : Migration {
        public override void Up() {
            if (Schema.Table("pass_pack").Exists())
            { }  
            else
            Create.Table("pass_pack")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("password").AsString(255).Nullable()
                .WithColumn("name").AsString(255)
                .WithColumn("description").AsCustom("text").Nullable();
        }

        public override void Down() {
            Delete.Table("pass_pack");
        }
    }

    [Migration(202609071000_10)]
    public class SeedDemoPassPackTable : Migration {
        public override void Up() {
            var model = new PassPackModel();
            // If the table holds even one row, including the user's own entries, both samples are
            // skipped, so they are added at most once and never beside real data.
            if (model.Query().Count<int>() > 0) {
                return;
            }

            // Each row takes the user id read from Login.Auth at the moment the migration runs.
            model.Insert(new {
                user_id = Login.Auth.userId,
                name = "پنل آگهی دفتر (نمونه)",
                password = "Demo-1234",
                description = "نمونه\u200cی آموزشی: نام کاربری office@example.com — رمز واقعی خود را جایگزین کنید."
            });
            model.Insert(new {
                user_id = Login.Auth.userId,
                name = "ایمیل دفتر (نمونه)",
                password = "Demo-5678",
                description = "نمونه\u200cی آموزشی: این رکورد را حذف کنید و رمزهای واقعی خود را ثبت کنید."
            });
        }

        /// <summary>
        /// Rollback is a no-op, so the sample rows stay.
        /// </summary>
        public override void Down() {
        }
    }
}
