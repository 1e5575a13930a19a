/*
 * Creates the customer_communications table and then widens it with nullable columns in three
 * batches, all inside one FluentMigrator migration. Up runs the table creation first and the
 * column batches after it, because each batch alters that table. Every step first checks the live
 * schema and returns early when its marker already exists, so running against a table that already
 * holds some batches skips those. Down does not undo the batches one by one: it drops the whole
 * table.
 */
using FluentMigrator;
using FluentMigrator.Builders.Alter.Table;

namespace Modules.CustomerCommunication.Migrations;

[Migration(20260203151001)] // شماره مهاجرت
public class AddCustomerCommunicationTable : Migration
{
    public override void Up()
    {
        // Must run first, since the three batches below alter this table and would have nothing to
        // alter without it.
        createTable();
        fieldAddV1();
        fieldAddV2();
        fieldAddV3();
    }

    public void createTable()
    {
        // An existing table is left untouched here, but the column batches still run against it.
        if(Schema.Table("customer_communications").Exists())return;
        Create.Table("customer_communications")
            .WithColumn("id").AsInt32().PrimaryKey().Identity().WithColumn("user_id").AsInt64().Indexed()
            .WithColumn("name").AsString(255)
            .WithColumn("request_type").AsString(255)
            .WithColumn("tel").AsString(255).Nullable().WithColumn("created_at").AsDateTime().Nullable()
            .WithColumn("date_end").AsDateTime().Nullable()
            .WithColumn("status").AsBoolean().Nullable().WithColumn("minimum_budget").AsDouble().Nullable()
            .WithColumn("maximum_budget").AsDouble().Nullable().WithColumn("description").AsCustom("text").Nullable()
            ;
    }

    /// <summary>
    /// Returns a new Alter.Table builder on each call, so every AddColumn below is issued as its
    /// own separate alteration of the same table.
    /// </summary>
    protected IAlterTableAddColumnOrAlterColumnOrSchemaOrDescriptionSyntax alterT()
    {
        return Alter.Table("customer_communications");
    }

    protected void fieldAddV1()
    {
        // estate_tel_id is the last column this batch adds, and its presence is taken to mean the
        // whole batch was applied. If only some of these columns exist but not this one, all of
        // them are added again.
        if (Schema.Table("customer_communications").Column("estate_tel_id").Exists())return;
         alterT().AddColumn("estate_condition_building_id").AsInt64().Nullable();
        alterT().AddColumn("estate_type_estate_id").AsInt64().Nullable();
        alterT().AddColumn("estate_direction_id").AsInt64().Nullable();
        alterT().AddColumn("estate_view_id").AsInt64().Nullable();
        alterT().AddColumn("estate_floor_covering_id").AsInt64().Nullable();
        alterT().AddColumn("estate_kitchen_service_id").AsInt64().Nullable();
        alterT().AddColumn("estate_water_id").AsInt64().Nullable();
        alterT().AddColumn("estate_power_id").AsInt64().Nullable();
        alterT().AddColumn("estate_gas_id").AsInt64().Nullable();
        alterT().AddColumn("estate_wall_id").AsInt64().Nullable();
        alterT().AddColumn("estate_total_area_type_id").AsInt64().Nullable();
        alterT().AddColumn("sale_density_id").AsInt64().Nullable();
        alterT().AddColumn("estate_state_id").AsInt64().Nullable();
        alterT().AddColumn("estate_city_id").AsInt64().Nullable();
        alterT().AddColumn("estate_zone_id").AsInt64().Nullable();
        alterT().AddColumn("estate_tel_id").AsInt64().Nullable();
    }
    protected void fieldAddV2()
    {
        // estate_age serves as the marker for this entire batch of numeric and boolean columns.
        // Every column is nullable, so existing rows simply get null for each new field.
        if (Schema.Table("customer_communications").Column("estate_age").Exists())return;
        alterT().AddColumn("mortgagerent_rent_amount_min").AsInt64().Nullable();
        alterT().AddColumn("mortgagerent_rent_amount_max").AsInt64().Nullable();
        alterT().AddColumn("estate_number_unit_per_floor").AsInt64().Nullable();
        alterT().AddColumn("estate_estate_area").AsInt64().Nullable();
        alterT().AddColumn("estate_number_sleeps").AsInt64().Nullable();
        alterT().AddColumn("estate_foundation").AsInt64().Nullable();
        alterT().AddColumn("estate_floor").AsInt64().Nullable();
        alterT().AddColumn("estate_all_floors").AsInt64().Nullable();
        alterT().AddColumn("estate_age").AsInt64().Nullable();
        alterT().AddColumn("estate_total_units").AsInt64().Nullable();
        alterT().AddColumn("estate_total_assignment").AsInt64().Nullable();
        alterT().AddColumn("estate_commercial_area").AsInt64().Nullable();
        alterT().AddColumn("estate_ceiling_height").AsInt64().Nullable();
        alterT().AddColumn("estate_store_value").AsInt64().Nullable();
        alterT().AddColumn("estate_parking_value").AsInt64().Nullable();
        alterT().AddColumn("estate_patio_value").AsInt64().Nullable();
        alterT().AddColumn("estate_meterage_estate").AsInt64().Nullable();
        alterT().AddColumn("estate_meterage_width_estate").AsInt64().Nullable();
        alterT().AddColumn("estate_has_store").AsBoolean().Nullable();
        alterT().AddColumn("estate_has_parking").AsBoolean().Nullable();
        alterT().AddColumn("estate_has_patio").AsBoolean().Nullable();
        alterT().AddColumn("estate_is_deadendroad").AsBoolean().Nullable();
        alterT().AddColumn("estate_has_elevator").AsBoolean().Nullable();
        alterT().AddColumn("estate_is_independent").AsBoolean().Nullable();
        alterT().AddColumn("estate_has_balcony").AsBoolean().Nullable();
        alterT().AddColumn("estate_has_yard").AsBoolean().Nullable();
        alterT().AddColumn("estate_has_independent_entrance").AsBoolean().Nullable();
    }
    
    protected void fieldAddV3()
    {
        // Adds a second request-type column alongside the original non-nullable request_type
        // column. This one is nullable, so existing rows can leave it empty.
        if (Schema.Table("customer_communications").Column("request_type2").Exists())return;
        alterT().AddColumn("request_type2").AsString(255).Nullable();;
    }
    

    public override void Down()
    {
        // Dropping the table removes every column from all three batches, along with every stored
        // row.
        Delete.Table("customer_communications");
    }
}
