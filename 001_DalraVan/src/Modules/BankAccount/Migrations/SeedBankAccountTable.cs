/*
 * Inserts one default bank account for Auth.userId with a cash balance of zero, but only while
 * bank_accounts is empty. Once any account exists, rerunning Up adds nothing.
 */
using DalraVan.Modules.Core;
using FluentMigrator;
using Modules.Bank;
using Modules.BankAccount;
using Modules.BankAccount.Model;
using Modules.Login;
using SqlKata.Execution;
namespace Modules.BankAccount.Migrations
{
    [Migration(20250101010104)]
    public class SeedBankAccountTable : Migration
    {
        public override void Up()
        {
            if (new BankAccountModel().Query().Count<int>() > 0)
            {
                return;
            }

            new BankAccountModel().Insert(new
            {
                user_id = Auth.userId,
                title = "حساب پیشفرض",
                cash = 0
            });

            

        }

        public override void Down()
        {

        }
    }


}
