/*
 * Seeds the accounting category tree with one parent category and five children under it, all
 * owned by Auth.userId as it stands when the migration runs. There is no existence check, so only
 * FluentMigrator's record of version 20250503104800 keeps the seed from running twice. Down
 * removes nothing.
 */
using DalraVan.Modules.Accounting.Model;

using FluentMigrator;

using Modules.Login;

namespace Modules.Accounting.Migrations;

[Migration(20250503104800)]
public class SeedAccountingTable : Migration
{
    public override void Up()
    {
        AccountingCatModel accountingCatModel = new AccountingCatModel();

        // This returned id is the parent_id of the five rows that follow, and their own returned
        // ids are discarded.
        var parentId = accountingCatModel.InsertGetId<AccountingCatModel>(
            new
            {
                user_id = Auth.userId,
                name = "خانه",
            });

        accountingCatModel.InsertGetId<AccountingCatModel>(
          new
          {
              user_id = Auth.userId,
              parent_id = parentId,
              name = "اجاره",
          });

        accountingCatModel.InsertGetId<AccountingCatModel>(
          new
          {
              user_id = Auth.userId,
              parent_id = parentId,
              name = "خدمات مورد استفاده",
          });

        accountingCatModel.InsertGetId<AccountingCatModel>(
          new
          {
              user_id = Auth.userId,
              parent_id = parentId,
              name = "شارژ ساختمان",
          });

        accountingCatModel.InsertGetId<AccountingCatModel>(
          new
          {
              user_id = Auth.userId,
              parent_id = parentId,
              name = "قبوض",
          });

        accountingCatModel.InsertGetId<AccountingCatModel>(
          new
          {
              user_id = Auth.userId,
              parent_id = parentId,
              name = "لوازم و اثاثیه",
          });
    }

    public override void Down()
    {
    }
}
