/*
 * Two FluentMigrator migrations for the partners table. The first creates the table if it is
 * absent. The second has the larger version number, so it runs later; it adds one starting row
 * owned by the logged-in user, but only when the table is empty.
 */
using DalraVan.Modules.Partner.Model;
using FluentMigrator;
using SqlKata.Execution;

namespace Modules.Partner.Migrations {

    [Migration(202501010101_25)]
    public class AddPartnerTable : Migration {
        public override void Up() {
            // When the table already exists, Up does nothing, so databases that already have it
            // pass through unchanged.
            if (Schema.Table("partners").Exists())
            { }  else
            Create.Table("partners")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("title").AsString(255);
        }

        public override void Down() {
            Delete.Table("partners");
        }
    }

    [Migration(202505031059_00)]
    public class SeedPartnerTable : Migration {
        public override void Up() {
            var model = new PartnerModel();
            // Any existing row skips the seed, so re-running never duplicates the starting row.
            if (model.Query().Count<int>() > 0) {
                return;
            }

            model.Insert(new {
                user_id = Login.Auth.userId,
                title = "صندوق"
            });
        }

        /// <summary>
        /// Rollback is a no-op, so the seeded row stays.
        /// </summary>
        public override void Down() {
        }
    }

}
