/*
 * Defines a FluentMigrator migration that creates the "divars" table on the way up. The table
 * holds one row per unique token, with text, location, flag, price and rent columns. Up skips all
 * work when the table already exists, and Down makes no schema change.
 */
using FluentMigrator;

namespace Modules.EstateSubscription.Migrations;

/// <summary>
/// FluentMigrator orders migrations by this version number and records it once the migration is
/// applied, so the number must stay unique and unchanged.
/// </summary>
[Migration(20260115113719)]
public class AddDivarTable : Migration
{
    public override void Up()
    {
        // The check only looks at the table name, not its columns. An existing "divars" table with
        // a different shape is left as it is, and this version is still recorded as applied.
        if (Schema.Table("divars").Exists())
            return;

        // Columns without Nullable() are NOT NULL, so every insert must supply token and
        // is_mobolgh_ghabel_tabadil, and Unique() also rejects a duplicate token. Each Indexed()
        // call builds its own single-column index, with no composite index across columns. The
        // "longtext" type is emitted verbatim, so the target database must accept that type name.
        Create.Table("divars")
            .WithColumn("id").AsInt32().PrimaryKey().Identity()
            .WithColumn("created_at").AsDateTime2().Nullable()
            .WithColumn("updated_at").AsDateTime2().Nullable()

            .WithColumn("token").AsString(255).Unique()

            .WithColumn("title").AsString(255).Nullable()
            .WithColumn("subtitle").AsString(255).Nullable()

            .WithColumn("state").AsString(255).Nullable()
            .WithColumn("city_id").AsInt64().Nullable()
            .WithColumn("state_id").AsInt64().Nullable()

            .WithColumn("breadcrumb").AsCustom("longtext").Nullable()
            .WithColumn("description").AsCustom("longtext").Nullable()
            .WithColumn("gallery").AsCustom("longtext").Nullable()
            .WithColumn("data").AsCustom("longtext").Nullable()

            .WithColumn("phone").AsString(255).Nullable()
            .WithColumn("thumb").AsString(255).Nullable()
            .WithColumn("latitude").AsString(255).Nullable()
            .WithColumn("longitude").AsString(255).Nullable()

            .WithColumn("is_business").AsBoolean().Nullable()
            .WithColumn("is_original_image").AsBoolean().Nullable()
            .WithColumn("parking").AsBoolean().Nullable()
            .WithColumn("anbari").AsBoolean().Nullable()
            .WithColumn("balekan").AsBoolean().Nullable()
            .WithColumn("asansor").AsBoolean().Nullable()

            .WithColumn("type").AsString(255).Nullable()
            .WithColumn("type2").AsString(255).Nullable()

            .WithColumn("johat_sakhtaman").AsString(255).Nullable()
            .WithColumn("sarvis_bahdashti").AsString(255).Nullable()
            .WithColumn("jens_kof").AsString(255).Nullable()
            .WithColumn("sarmayesh").AsString(255).Nullable()
            .WithColumn("garmayesh").AsString(255).Nullable()
            .WithColumn("taminkonandeh_ab_garam").AsString(255).Nullable()

            .WithColumn("moterazh").AsInt32().Nullable()
            .WithColumn("ghimet_kel").AsInt64().Nullable()
            .WithColumn("ghimet_npar_moter").AsInt64().Nullable()
            .WithColumn("year").AsInt32().Nullable()
            .WithColumn("otagh").AsInt32().Nullable()
            .WithColumn("tabagheh").AsInt32().Nullable()
            .WithColumn("moterazh_zamin").AsInt32().Nullable()

            .WithColumn("vadie").AsInt64().Nullable()
            .WithColumn("monthly_rent").AsInt64().Nullable()
            .WithColumn("ruzemaye_adi_rent").AsInt64().Nullable().Indexed()
            .WithColumn("akhar_hafte_rent").AsInt64().Nullable().Indexed()
            .WithColumn("tatilat_menasbateya_rent").AsInt64().Nullable().Indexed()
            .WithColumn("hzineh_nfr_ezafeh_rent").AsInt64().Nullable().Indexed()

            .WithColumn("is_mobolgh_ghabel_tabadil").AsBoolean().Indexed()
            .WithColumn("vadie_min").AsInt64().Nullable().Indexed()
            .WithColumn("vadie_max").AsInt64().Nullable().Indexed()
            .WithColumn("monthly_rent_min").AsInt64().Nullable().Indexed()
            .WithColumn("monthly_rent_max").AsInt64().Nullable().Indexed();


    }

    public override void Down()
    {
    }
}
