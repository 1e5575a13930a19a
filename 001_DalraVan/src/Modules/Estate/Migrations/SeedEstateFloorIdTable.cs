/*
 * Backfills estate_floor_id for estates that have no floor item yet, matching the numeric
 * estate_floor against item names in the "floor" enum group. Nothing happens if the column does
 * not exist, the group is missing, or the group has no items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalraVan.Modules.Estate.Model.Estate;
using FluentMigrator;
using SqlKata.Execution;

namespace Modules.Estate.Migrations
{
    [Migration(20260811100002)]
    public class SeedEstateFloorIdTable : Migration
    {
        public override void Up()
        {
            if (!base.Schema.Table("estates").Column("estate_floor_id").Exists()) return;

            EstateEnumGroupModel? group = new EstateEnumGroupModel().Query().Where("key", "floor").FirstOrDefault<EstateEnumGroupModel>();
            if (group == null) return;

            List<EstateEnumItemModel> items = new EstateEnumItemModel().Query().Where("group_id", group.id).Get<EstateEnumItemModel>().ToList();
            if (items.Count == 0) return;

            EstateModel estate = new EstateModel();
            List<EstateModel> rows = estate.Query().WhereNull("estate_floor_id").Get<EstateModel>().ToList();
            foreach (EstateModel row in rows)
            {
                // A floor of 0 is treated as unset and left without an item.
                if (row.estate_floor == 0) continue;

                // The value is cast to int before matching, so 3 becomes "3". Item names are
                // trimmed before comparing, and the first match wins.
                string name = ((int)row.estate_floor).ToString();
                EstateEnumItemModel? item = items.FirstOrDefault(q => q.name != null && q.name.Trim() == name);
                if (item == null) continue;

                // Each estate is updated by id in its own query, and rows with no matching item
                // stay null.
                estate.Query().Where("id", row.id).Update(new { estate_floor_id = item.id });
            }
        }

        public override void Down()
        {
        }
    }
}
