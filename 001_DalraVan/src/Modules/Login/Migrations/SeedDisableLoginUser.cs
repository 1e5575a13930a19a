/*
 * Stores "1" under the setting key "login_page_disable" via SettingModel.set; Down is empty, so
 * rolling back keeps the value.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.Setting.Model;
using FluentMigrator;

namespace Modules.Login.Migrations
{
    [Migration(20250101010140)]
    public class SeedDisableLoginUser : Migration
    {
        public override void Up()
        {
            SettingModel.set("login_page_disable","1");
        }
        public override void Down()
        {
        }
    }

}
