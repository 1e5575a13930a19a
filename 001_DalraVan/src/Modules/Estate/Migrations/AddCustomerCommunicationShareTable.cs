/*
 * Creates a join table pairing a customer communication id with a user id, allowing each pair only
 * once. Up does nothing when the table exists, and Down drops it.
 */
using FluentMigrator;

namespace Modules.Estate.Migrations;

[Migration(20260101152812)]
public class AddCustomerCommunicationShareTable : Migration
{
    public override void Up()
    {
        // This guard skips all of Up, including the unique constraint, whenever the table is
        // already present.
        if (Schema.Table("customer_communication_share").Exists())
        {
            return;
        }

        Create.Table("customer_communication_share")
            .WithColumn("id")
            .AsInt32()
            .PrimaryKey()
            .Identity()
            .WithColumn("customer_communiction_id")
            .AsInt64()
            .Indexed()
            .WithColumn("user_id")
            .AsInt64()
            .Indexed();

        Create.UniqueConstraint("customer_communication_share_user_estate")
            .OnTable("customer_communication_share")
            .Columns("customer_communiction_id", "user_id");

    }


    public override void Down()
    {
        Delete.Table("customer_communication_share");
    }
}
