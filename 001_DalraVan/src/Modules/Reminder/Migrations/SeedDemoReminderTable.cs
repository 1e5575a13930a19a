/*
 * Seeds a one-time and a weekly sample reminder for the current user when the reminders table is
 * empty. If there are no groups yet, it creates the default reminder groups first. Each reminder
 * is filed under a group found by its fixed title, with fallbacks so the inserts still run when
 * those titles are missing.
 */
using FluentMigrator;
using SqlKata.Execution;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Reminder.Model;
using Modules.Login;
using DalraVan.Modules.Core;

namespace Modules.Reminder.Migrations
{
    /// <summary>
    /// سد نمونه یادآوری برای حالت آزمایشی.
    /// یک یادآوری یک‌باره و یک یادآوری تکرارشونده هفتگی می‌سازد.
    /// در نبود هیچ گروهی، گروه‌های پیش‌فرض ساخته می‌شوند.
    /// </summary>
    [Migration(20260907100005)]
    public class SeedDemoReminderTable : Migration
    {
        public override void Up()
        {
            var reminder = new ReminderModel();
            if (reminder.Query().Count<int>() > 0)
            {
                return;
            }

            // Default groups are created only when no group exists, so the title lookups below
            // normally find a match.
            if (new ReminderCat().Query().Count<int>() == 0)
            {
                ReminderCat.insertDefaultGroups();
            }

            ReminderCat meetingGroup = new ReminderCat().Query().Where("title", "قرارهای ملاقات").FirstOrDefault<ReminderCat>() ?? new ReminderCat().Query().FirstOrDefault<ReminderCat>();
            // The session group falls back to the meeting group's result, and a missing group of
            // either kind gives cat id 0.
            var sessionGroup = new ReminderCat().Query().Where("title", "جلسات شرکت").FirstOrDefault<ReminderCat>() ?? meetingGroup;
            int meetingCatId = meetingGroup == null ? 0 : meetingGroup.id;
            int sessionCatId = sessionGroup == null ? 0 : sessionGroup.id;

            reminder.Insert(new
            {
                user_id = Auth.userId,
                cat_id = meetingCatId,
                type = ReminderModel.TYPE_ONE,
                title = "بازدید آپارتمان سعادت‌آباد",
                description = "نمونه‌ی آموزشی: هماهنگی بازدید آقای رستمی از فایل کد ۱۰۰۱، ساعت ۱۷.",
                start_date = Carbon.Now(),
                end_date = Carbon.Now().AddDays(2),
                status = true,
                repeat_count = 0,
            });

            // The weekly reminder gets a repeat_date one week after now, matching its end_date,
            // while the one-time reminder leaves repeat_date null.
            reminder.Insert(new
            {
                user_id = Auth.userId,
                cat_id = sessionCatId,
                type = ReminderModel.TYPE_WEEKLY,
                title = "پیگیری هفتگی مشتریان فعال",
                description = "نمونه‌ی آموزشی: هر هفته وضعیت مشتریان باز را بررسی و فایل‌های تازه را معرفی کنید.",
                start_date = Carbon.Now(),
                end_date = Carbon.Now().AddDays(7),
                repeat_date = Carbon.Now().AddDays(7),
                status = true,
                repeat_count = 0,
            });
        }

        public override void Down()
        {
        }
    }
}
