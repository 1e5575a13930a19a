/*
 * Creates a table that ties a customer communication id to an item id with an optional checked
 * flag, and drops it again on rollback.
 */
using FluentMigrator;

namespace Modules.CustomerCommunication.Migrations
{
    [Migration(20250514010110)]
    public class AddCustomerCommunicationFeatureTable : Migration
    {
        public override void Up()
        {
            // Both id columns and the flag are indexed separately, and is_checked may stay null.
            Create.Table("customer_communiction_features")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("customer_communiction_id").AsInt64().Indexed()
                .WithColumn("item_id").AsInt64().Indexed()
                .WithColumn("is_checked").AsBoolean().Indexed().Nullable();

        }

        public override void Down()
        {
            Delete.Table("customer_communiction_features");
        }
    }
}
