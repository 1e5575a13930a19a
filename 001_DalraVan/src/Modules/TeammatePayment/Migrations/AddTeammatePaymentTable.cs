/*
 * Defines the FluentMigrator migration that creates the teammate_payments table. Each payment
 * links to a teammate and to an account through indexed 64-bit ids, which are not nullable. An
 * existing table is left unchanged.
 */
using FluentMigrator;

namespace Modules.TeammatePayment.Migrations
{
    [Migration(20250101010136)]
    public class AddTeammatePaymentTable : Migration
    {
        public override void Up()
        {
            if (Schema.Table("teammate_payments").Exists())
            {
                return;
            }

            Create.Table("teammate_payments")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("teammate_id").AsInt64().Indexed()
                .WithColumn("account_id").AsInt64().Indexed()
                .WithColumn("amount").AsDouble().Nullable()
                .WithColumn("payment_date").AsDateTime().Nullable()
                .WithColumn("description").AsString(255).Nullable();
        }

        /// <summary>
        /// Rollback drops the table together with all payment rows.
        /// </summary>
        public override void Down()
        {
            Delete.Table("teammate_payments");
        }
    }
}
