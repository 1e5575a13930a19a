/*
 * Copies every row of the income and expense tables into the combined accounting item table,
 * tagging income rows "in" and expense rows "out" in type_accounting. Each source table is read
 * fully with Get and then inserted row by row. The source id is not copied, and Down is empty, so
 * a rollback leaves the copied rows in place.
 */
using DalraVan.Modules.Accounting.Model;

using FluentMigrator;

using HandyControl.Tools.Extension;

using SqlKata.Execution;

namespace Modules.Accounting.Migrations;

[Migration(20250419050100)]
public class MoveOldAccountingItemTable : Migration
{
    public override void Up()
    {
        new InComeModel().Query().Get<InComeModel>().ForEach(item =>
        {
            new AccountingItemModel().Insert(
        new { item.user_id, item.cat_id, item.account_id, item.name, item.qty, item.amount, item.final_amount, item.pay_type, type_accounting = "in", item.date, item.wage, item.description });

        });
        new OutComeModel().Query().Get<OutComeModel>().ForEach(item =>
        {
            new AccountingItemModel().Insert(
      new { item.user_id, item.cat_id, item.account_id, item.name, item.qty, item.amount, item.final_amount, item.pay_type, type_accounting = "out", item.date, item.wage, item.description });

        });
    }

    public override void Down()
    {
    }
}
