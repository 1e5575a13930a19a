using DalraVan.Modules.Setting.Model;
using FluentMigrator;

namespace DalraVan.Modules.BackUp.Migrations
{
    [Migration(20250505010133)]
    public class SeedSettingBackUpTable : Migration
    {
        public override void Up()
        {
             // Seeds the automatic backup period once, when the migration runs; Down does not
             // remove it. BackupHelper.startAuto and BackUpPage read backup_type.
             SettingModel.set("backup_type", "day");

        }

        public override void Down()
        {
           
        }
    }
}
