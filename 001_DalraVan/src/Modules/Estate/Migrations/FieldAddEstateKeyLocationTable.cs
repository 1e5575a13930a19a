/*
 * Adds a nullable estate_key_location_id column to estates. It then seeds a lookup group keyed
 * "key_location" with four items. The seeding uses the module's own model classes through SqlKata
 * rather than the migration builder.
 */
using DalraVan.Modules.Estate.Model.Estate;
using FluentMigrator;
using Modules.Login;
using SqlKata.Execution;

namespace Modules.Estate.Migrations
{
    /// <summary>تبلیغ: ستون محل کلید + گروه/آیتم enum «محل کلید»</summary>
    [Migration(20261020100001)]
    public class FieldAddEstateKeyLocationTable : Migration
    {
        public override void Up()
        {
            if (!Schema.Table("estates").Column("estate_key_location_id").Exists())
            {
                Alter.Table("estates").AddColumn("estate_key_location_id").AsInt32().Nullable();
            }

            var g = new EstateEnumGroupModel();
            // Seeding runs only while no group with this key exists; if one exists, Up returns and
            // no items are inserted, even if some are missing.
            if (g.Query().Where("key", "key_location").Exists())
                return;

            // InsertGet returns the inserted row, and its id is what links each item to the group;
            // user_id is whatever Auth.userId holds when the migration runs.
            var grp = g.InsertGet<EstateEnumGroupModel>(
                new { user_id = Auth.userId, name = "محل کلید", key = "key_location" });

            var items = new[] { "نزد مالک", "نزد مستاجر", "نزد مشاور", "نزد سرایدار" };
            // Each name gets one row in the item table, with group_id set from the new group.
            foreach (var name in items)
                new EstateEnumItemModel().Insert(new { group_id = grp.id, name = name });
        }

        /// <summary>
        /// Down removes neither the column nor the seeded group and items.
        /// </summary>
        public override void Down()
        {
        }
    }
}
