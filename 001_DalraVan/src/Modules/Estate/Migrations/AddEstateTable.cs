/*
 * Creates the estates table with FluentMigrator and removes it on rollback. Up skips creation when
 * the table already exists. The table keeps one row per estate and sets its columns side by side
 * under the prefixes estate_, sale_, mortgagerent_, exchange_ and presale_. Down drops the whole
 * table.
 */
using FluentMigrator;
using System;

namespace Modules.Estate.Migrations
{
    /// <summary>
    /// FluentMigrator runs migrations in ascending order of this number and records it once
    /// applied, so changing it makes an already-migrated database treat this as a new migration.
    /// </summary>
    [Migration(20250101010114)]
    public class AddEstateTable : Migration
    {
        /// <summary>
        /// Builds the estates table in one fluent chain; nothing is created when the guard below
        /// finds the table already present.
        /// </summary>
        public override void Up()
        {
            // If the table exists, Up returns without touching it, so a database that already has
            // an estates table is left as is and its columns are never compared with the list
            // below.
            if (Schema.Table("estates").Exists())
            {
                return;
            }

            // Only id, user_id, created_at, owner_id, estate_direction_type and
            // estate_type_estate_id are required; every other column is nullable. Four of the
            // required columns, all but id and created_at, get an index. id is an Int32 identity
            // while the other id-like columns are Int64. The sale_, mortgagerent_, exchange_ and
            // presale_ groups sit in the same row, so columns of a group that does not apply to an
            // estate can stay null. Column names such as estate_loction are the stored names and
            // must be used exactly as written.
            Create.Table("estates")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("created_at").AsDateTime()
                .WithColumn("owner_id").AsInt64().Indexed()
                .WithColumn("estate_direction_type").AsString().Indexed()
                .WithColumn("estate_type_estate_id").AsInt64().Indexed()
                .WithColumn("estate_estate_area").AsInt64().Nullable()
                .WithColumn("estate_total_area_type_id").AsInt64().Nullable()
                .WithColumn("estate_foundation").AsInt64().Nullable()
                .WithColumn("estate_all_floors").AsInt64().Nullable()
                .WithColumn("estate_number_unit_per_floor").AsInt64().Nullable()
                .WithColumn("estate_number_sleeps").AsInt64().Nullable()
                .WithColumn("estate_floor").AsInt64().Nullable()
                .WithColumn("estate_state_id").AsInt64().Nullable()
                .WithColumn("estate_city_id").AsInt64().Nullable()
                .WithColumn("estate_zone_id").AsInt64().Nullable()
                .WithColumn("estate_loction").AsCustom("text").Nullable()
                .WithColumn("estate_condition_building_id").AsInt64().Nullable()
                .WithColumn("estate_age").AsDouble().Nullable()
                .WithColumn("estate_total_units").AsDouble().Nullable()
                .WithColumn("estate_total_assignment").AsDouble().Nullable()
                .WithColumn("estate_commercial_area").AsDouble().Nullable()
                .WithColumn("estate_direction_id").AsInt64().Nullable()
                .WithColumn("estate_view_id").AsInt64().Nullable()
                .WithColumn("estate_floor_covering_id").AsInt64().Nullable()
                .WithColumn("estate_kitchen_service_id").AsInt64().Nullable()
                .WithColumn("estate_ceiling_height").AsDouble().Nullable()
                .WithColumn("estate_water_id").AsInt64().Nullable()
                .WithColumn("estate_power_id").AsInt64().Nullable()
                .WithColumn("estate_gas_id").AsInt64().Nullable()
                .WithColumn("estate_tel_id").AsInt64().Nullable()
                .WithColumn("estate_wall_id").AsInt64().Nullable()
                .WithColumn("estate_has_store").AsBoolean().Nullable()
                .WithColumn("estate_store_value").AsString().Nullable()
                .WithColumn("estate_has_parking").AsBoolean().Nullable()
                .WithColumn("estate_parking_value").AsString().Nullable()
                .WithColumn("estate_has_patio").AsBoolean().Nullable()
                .WithColumn("estate_patio_value").AsString().Nullable()
                .WithColumn("estate_is_deadendroad").AsBoolean().Nullable()
                .WithColumn("estate_has_elevator").AsBoolean().Nullable()
                .WithColumn("estate_is_independent").AsBoolean().Nullable()
                .WithColumn("estate_has_balcony").AsBoolean().Nullable()
                .WithColumn("estate_has_yard").AsBoolean().Nullable()
                .WithColumn("estate_has_independent_entrance").AsBoolean().Nullable()
                .WithColumn("estate_meterage_estate").AsInt64().Nullable()
                .WithColumn("estate_meterage_width_estate").AsInt64().Nullable()
                .WithColumn("estate_suitable_for").AsCustom("text").Nullable()
                .WithColumn("estate_additional_details").AsCustom("text").Nullable()
                .WithColumn("sale_selling_price").AsDouble().Nullable()
                .WithColumn("sale_loan_amount").AsDouble().Nullable()
                .WithColumn("sale_amount_installment").AsDouble().Nullable()
                .WithColumn("sale_dong_sand").AsDouble().Nullable()
                .WithColumn("sale_type_document_id").AsInt64().Nullable()
                .WithColumn("sale_density_id").AsInt64().Nullable()
                .WithColumn("sale_margin").AsDouble().Nullable()
                .WithColumn("sale_price_per_meter_based_on_id").AsInt64().Nullable()
                .WithColumn("sale_price_per_meter_based_on_amount").AsDouble().Nullable()
                .WithColumn("mortgagerent_mortgage_amount").AsDouble().Nullable()
                .WithColumn("mortgagerent_rent_amount").AsDouble().Nullable()
                .WithColumn("mortgagerent_owner_resides").AsBoolean().Nullable()
                .WithColumn("exchange_with").AsCustom("text").Nullable()
                .WithColumn("presale_presale_amount").AsDouble().Nullable()
                .WithColumn("presale_prepaid_amount").AsDouble().Nullable()
                .WithColumn("presale_delivery_date").AsDate().Nullable();
        }

        /// <summary>
        /// Rollback drops the table with every row in it. Unlike Up it does not check for the table
        /// first, so it assumes the table is present.
        /// </summary>
        public override void Down()
        {
            Delete.Table("estates");
        }
    }
}
