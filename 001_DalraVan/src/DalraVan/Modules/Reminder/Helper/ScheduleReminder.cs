/*
 * Finds reminders that are due and not yet shown today, marks each one as viewed and shows a
 * notification for it. onRun takes its rows from getItems, which builds one SqlKata query. The
 * query keeps rows where status is nonzero and last_view is null or falls on a date other than
 * today. The due moment must also be at or before now: end_date when repeat_date is null,
 * otherwise repeat_date. Each row is written as viewed before its notification is queued, so later
 * runs that day skip it.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using HandyControl.Controls;
using HandyControl.Tools;
using HandyControl.Tools.Extension;
using System;
using System.Collections.Generic;
using System.Threading;

namespace DalraVan.Modules.Reminder.Helper
{
    class ScheduleReminder
    {
        public void onRun()
        {

            this.getItems().ForEach(e => {
                // The 100 ms pause runs on the calling thread for every item, so a batch of N
                // reminders blocks onRun for about N×100 ms.
                Thread.Sleep(100);
                e.markViewed();
                CoreHelper.ui(() => {
                    var notification = new UserControl.NotificationNormal(e);
                    HandyControl.Controls.Notification.Show(notification, HandyControl.Data.ShowAnimation.VerticalMove, true);
                });
 
            });
        }

        protected IEnumerable<Model.ReminderModel> getItems()
        {
            var now = Carbon.Now();
            var dateNow = Carbon.NowDate();
            if (!DB.isNetwork)
            {
                // When DB.isNetwork is false, today's date is formatted with the culture's short
                // date pattern, and that value feeds every WhereDate below.
                dateNow = Carbon.NowDate(Carbon.defaultCultureInfo.DateTimeFormat.ShortDatePattern);
            }
            var timeNow = new TimeSpan(now.Hour, now.Minute, now.Second);
            var q = new Model.ReminderModel()
                .disableCacheConnection()
                .Query()
                .Where("status", "!=", 0)
                .Where(q2 => {

                    q2.OrWhereNull("last_view");

                    q2.OrWhere(q3 => q3.WhereNotNull("last_view")
                    .WhereDate("last_view", "!=", dateNow));
                    return q2;
                })
                .Where(q2 => {


                    // end_date counts only when repeat_date is not set; otherwise repeat_date
                    // decides when the reminder is due.
                    q2.OrWhere(q3 => q3.WhereNull("repeat_date")
                    .WhereDate("end_date", "<", dateNow));

                    // Same-day case compares time of day. Example: with end_date today at 09:00
                    // and now at 10:30 the row matches; with end_date at 11:00 it does not match
                    // until then.
                    q2.OrWhere(q3 =>
                        q3.WhereNull("repeat_date")
                        .WhereDate("end_date", dateNow)
                        .WhereTime("end_date", "<=", timeNow));

                    q2.OrWhere(q3 => q3.WhereNotNull("repeat_date")
                    .WhereDate("repeat_date", "<", dateNow));

                    q2.OrWhere(q3 => q3.WhereNotNull("repeat_date")
                    .WhereDate("repeat_date", dateNow)
                    .WhereTime("repeat_date", "<=", timeNow));
                    return q2;
                });
            return (new DB()).runSqlKata<Model.ReminderModel>(q);
        }
    }
}
