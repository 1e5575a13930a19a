using DalraVan.Modules.Setting.Model;
using FluentMigrator;

namespace DalraVan.Modules.BackUp.Migrations
{
    [Migration(20250505010133)]
    public class SeedSettingBackUpTable : Migration
    {
        public override void Up()
        {
             // Seeds the backup_auto setting once, when the migration runs; Down does not remove
             // it.
             SettingModel.set("backup_auto", "1");

        }

        public override void Down()
        {
           
        }
    }
}
