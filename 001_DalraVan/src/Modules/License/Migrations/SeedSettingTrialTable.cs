/*
 * Seeds the setting "license_date_trial" with the value of Carbon.Now() through SettingModel.set;
 * Down leaves it unchanged.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.Setting.Model;
using FluentMigrator;

namespace Modules.License.Migrations
{
    [Migration(20260513010133)]
    public class SeedSettingTrialTable : Migration
    {
        public override void Up()
        {
            SettingModel.set("license_date_trial", Carbon.Now());
        }
        public override void Down()
        {
        }
    }

}
