using FluentMigrator;

namespace Modules.CustomerCommunication.Migrations;

/// <summary>
/// Adds the Divar crawl state of a request: whether it is crawled, how many listings it may
/// collect and how many it has.
/// </summary>
[Migration(20261021151001)]
public class FieldAddDivarCustomerCommunicationTable : Migration
{
    public override void Up()
    {
        if (Schema.Table("customer_communications").Column("divar_status").Exists()) return;
        Alter.Table("customer_communications").AddColumn("divar_status").AsBoolean().WithDefaultValue(false);
        Alter.Table("customer_communications").AddColumn("divar_limit").AsInt32().WithDefaultValue(100);
        Alter.Table("customer_communications").AddColumn("divar_count").AsInt32().WithDefaultValue(0);
    }

    public override void Down()
    {
    }
}
