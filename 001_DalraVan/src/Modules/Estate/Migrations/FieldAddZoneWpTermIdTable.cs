using FluentMigrator;

namespace Modules.Estate.Migrations
{
    [Migration(20261020100003)]
    public class FieldAddZoneWpTermIdTable : Migration
    {
        public override void Up()
        {
            // SubscribeItem keeps the subscription feed's zone id here when it adds a city or zone.
            if (!Schema.Table("zone").Column("wp_term_id").Exists())
                Alter.Table("zone").AddColumn("wp_term_id").AsInt64().Nullable();
        }

        public override void Down() { }
    }
}
