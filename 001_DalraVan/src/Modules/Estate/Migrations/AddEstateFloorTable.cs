/*
 * Creates the estate_floors table, where each row ties an estate to a floor and can point to
 * commercial, water, power, gas and telephone records by id. It also holds optional foundation,
 * terrace, sleeps, parking, store and description details. Up does nothing when the table already
 * exists, and Down drops it.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations
{
    /// <summary>
    /// Migration to create estate_floors table
    /// </summary>
    [Migration(20250101010112)]
    public class AddEstateFloorTable : Migration
    {
        public override void Up()
        {
            // Returning early lets Up run against a database that already has the table without
            // failing on a duplicate create.
            if (Schema.Table("estate_floors").Exists())
            {
                return;
            }

            // Columns without Nullable are NOT NULL, so every row needs estate_id and floor_id.
            // Indexed adds a separate non-unique index on each id column. No foreign keys are
            // declared, so these ids are not checked against other tables. The boolean columns are
            // nullable, so they can also be left unset. AsCustom passes "text" straight to the
            // database as the type name.
            Create.Table("estate_floors")
                .WithColumn("id")
                .AsInt32()
                .PrimaryKey()
                .Identity()
                .WithColumn("estate_id")
                .AsInt64()
                .Indexed()
                .WithColumn("floor_id")
                .AsInt64()
                .Indexed()
                .WithColumn("commercial_id")
                .AsInt64()
                .Indexed()
                .Nullable()

                .WithColumn("water_id")
                .AsInt64()
                .Indexed()
                .Nullable()
                .WithColumn("power_id")
                .AsInt64()
                .Indexed()
                .Nullable()
                .WithColumn("gas_id")
                .AsInt64()
                .Indexed()
                .Nullable()
                .WithColumn("tel_id")
                .AsInt64()
                .Indexed()
                .Nullable()
                .WithColumn("foundation")
                .AsDouble()
                .Nullable()
                .WithColumn("size_terrace")
                .AsDouble()
                .Nullable()
                .WithColumn("number_sleeps")
                .AsDouble()
                .Nullable()
                .WithColumn("has_parking")
                .AsBoolean()
                .Nullable()
                .WithColumn("has_store")
                .AsBoolean()
                .Nullable()
                .WithColumn("description")
                .AsCustom("text")
                .Nullable();
        }

        /// <summary>
        /// Drops the table even when Up skipped creating it because it already existed.
        /// </summary>
        public override void Down()
        {
            Delete.Table("estate_floors");
        }
    }
}
