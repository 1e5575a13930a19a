/*
 * Fills the banks table with a fixed list of twelve bank titles unless it already holds more than
 * one row. Each title becomes a default row owned by Auth.userId.
 */
using DalraVan.Modules.Core;
using FluentMigrator;
using Modules.Bank;
using Modules.Bank.Model;
using Modules.Login;
using System.Collections.Generic;
using SqlKata.Execution;
namespace Modules.Bank.Migrations
{
    [Migration(20250101010102)]
    public class SeedBankTable : Migration
    {
        public override void Up()
        {
            // Seeding is skipped only when the count is above 1, so a table with zero rows or
            // exactly one row gets all twelve titles inserted.
            if (new BankModel().Query().Count<int>() > 1)
            {
                return;
            }

            var list=new List<string>() { "ملت", "مهر", "ملّی", "سپه", "کشاورزی", "مسکن", "صادرات", "تعاون", "پست بانک", "رفاه", "تجارت", "سامان" };
            foreach (var item in list)
            {
                new BankModel().Insert(new
                {
                    user_id=Auth.userId,
                    is_default=true,
                    title = item,
                });
            }

            

        }

        public override void Down()
        {

        }
    }


}
