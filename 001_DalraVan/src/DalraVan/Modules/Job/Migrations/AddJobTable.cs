/*
 * Creates the jobs table on migration up, only if it is not already there, and drops it on down.
 */
using FluentMigrator;

namespace DalraVan.Modules.Job.Migrations
{
    [Migration(20250101010121)]
    public class AddJobTable : Migration
    {
        public override void Down()
        {
            Delete.Table("jobs");
        }

        public override void Up()
        {
            if (Schema.Table("jobs").Exists() == false)
            {
                Create.Table("jobs")
                    .WithColumn("id").AsInt32().PrimaryKey().Identity()
                    .WithColumn("date_start").AsInt64().Nullable()
                    .WithColumn("type").AsString()
                    .WithColumn("data").AsCustom("text").Nullable()
                ;
            }
        }
    }
}
