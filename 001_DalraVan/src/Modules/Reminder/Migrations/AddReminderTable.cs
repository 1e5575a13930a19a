/*
 * Creates the reminders, reminder_cats and reminder_reports tables in one step and drops all three
 * on rollback. Reminders and reports refer to users, categories and reminders by plain indexed id
 * columns. Reminders can also point at any other row through table_name and table_id.
 */
using FluentMigrator;

namespace Modules.Reminder.Migrations
{
    [Migration(20250101010132)]
    public class AddReminderTable : Migration
    {
        public override void Up()
        {
            // Only reminders is checked, so if it already exists the other two tables are not
            // created either.
            if (Schema.Table("reminders").Exists())
            {
                return;
            }

            // status has no default and must be supplied on insert, while repeat_count starts at
            // 0.
            Create.Table("reminders")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("cat_id").AsInt64().Indexed().Nullable()
                .WithColumn("type").AsString(199)
                .WithColumn("title").AsString(255)
                .WithColumn("description").AsCustom("Text").Nullable()
                .WithColumn("start_date").AsDateTime().Nullable()
                .WithColumn("end_date").AsDateTime().Nullable()
                .WithColumn("repeat_date").AsDateTime().Nullable()
                .WithColumn("last_view").AsDateTime().Nullable()
                .WithColumn("last_submit").AsDateTime().Nullable()
                .WithColumn("status").AsBoolean()
                .WithColumn("table_name").AsString(199).Nullable()
                .WithColumn("table_id").AsInt32().Nullable()
                .WithColumn("repeat_count").AsInt32().WithDefaultValue(0);



            Create.Table("reminder_cats")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("title").AsString(255)
                .WithColumn("key").AsString(255).Nullable()
                .WithColumn("is_default").AsBoolean().WithDefaultValue(false);


            // Each report row records a dated note against one reminder, and its description is
            // required.
            Create.Table("reminder_reports")
                .WithColumn("id").AsInt32().PrimaryKey().Identity()
                .WithColumn("user_id").AsInt64().Indexed()
                .WithColumn("created_at").AsDateTime()
                .WithColumn("reminder_id").AsInt64().Indexed()
                .WithColumn("description").AsCustom("Text");
        }

        public override void Down()
        {
            // Delete.Table does no existence check, so rollback expects all three tables to be
            // present.
            Delete.Table("reminders");
            Delete.Table("reminder_cats");
            Delete.Table("reminder_reports");
        }
    }
}
