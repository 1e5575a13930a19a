/*
 * Holds reminder rows in the reminders table, with computed properties for display and the writes
 * that move a reminder through its life. insertUpdateByModel creates or updates a reminder linked
 * to another record by table_name and table_id. When cat_name is not empty, it first resolves a
 * default category by key. findByModel and removeByModel look up or delete by that same pair.
 * markViewed stamps last_view and counts a view when a notification is shown. submit then clears
 * last_view and repeat_date, and it either moves end_date to the next occurrence for the type or
 * switches off a one-time reminder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Modules.Login;
using SqlKata.Execution;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace DalraVan.Modules.Reminder.Model
{
    public class ReminderModel : BaseModel
    {
        /// <summary>
        /// submit's switch compares type against these same strings. Any other value leaves
        /// end_date unchanged but still clears last_view and repeat_date.
        /// </summary>
        public static string TYPE_DAILY = "daily";
        public static string TYPE_WEEKLY = "weekly";
        public static string TYPE_MONTHLY = "monthly";
        public static string TYPE_YEARLY = "yearly";
        public static string TYPE_ONE = "one";
        public int id { get; set; }
        public int user_id { get; set; }
        public int cat_id { get; set; }

        public string type { get; set; }

        public string title { get; set; }
        public string description { get; set; }

        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        internal DateTime? date_end;
        /// <summary>
        /// When set, repeat_date takes the place of end_date as the due moment in end_date_days, in
        /// date_end_format and in the ScheduleReminder query.
        /// </summary>
        public DateTime? repeat_date { get; set; }

        public DateTime? last_view { get; set; }
        public DateTime list_date { get; set; }
        public bool status { get; set; }

        public string table_name { get; set; } // table name as salse_deeds,users and...
                                               // theCurrentinformtion_id
        public int table_id { get; set; }

        public int repeat_count { get; set; }

        public string cat_name { get; set; }

        /// <summary>
        /// Carbon.diffDays between now and the due moment (repeat_date if present, else end_date).
        /// The label below reads 0 as today and values above 1 as days remaining.
        /// </summary>
        public int end_date_days
        {
            get
            {
                if (repeat_date.HasValue)
                {
                    return Carbon.diffDays(Carbon.Now(), repeat_date.Value);
                }
                else
                    return Carbon.diffDays(Carbon.Now(), end_date);

            }

        }

        public string end_date_days_label
        {
            get
            {
                var day =  end_date_days;
                if (day == 0)
                {
                    return "امروز";
                }
                else if (day > 1)
                {
                    return day + " روز باقی مانده";
                }
                return day + " روز گذشته ";
            }
        }
        public string date_end_format
        {
            get
            {
                if (repeat_date != null)
                {
                    return Carbon.convertToPersionFormat(repeat_date.Value, "yyyy-MM-dd HH:mm:ss");
                }
                else
                    return Carbon.convertToPersionFormat(end_date, "yyyy-MM-dd HH:mm:ss");
            }
        }

        public string description_small
        {
            get
            {

                // Tabs and line breaks are stripped before measuring. A 250-character result
                // becomes its first 200 characters plus "...". A result of exactly 200 keeps all
                // its text and still gets the suffix.
                var s = Regex.Replace(description, @"\t|\n|\r", "");
                if (s.Length >= 200)
                {
                    return s.Substring(0, 200) + "...";
                }
                else
                {
                    
                    return s;
                }

            }
        }
        public bool can_save { get; set; } = true;

        public ReminderModel()
        {
            table = "reminders";
        }

        /// <summary>
        /// Hides BaseModel.delete. Each report from reminderReports is deleted first, then the
        /// reminder row itself.
        /// </summary>
        public new bool delete()
        {
            // Delete related data 
            var items = reminderReports();
            foreach (var item in items)
            {
                item.delete();
            }
            return base.delete();

        }

        public IEnumerable<ReminderReport> reminderReports()
        {
            return this.hasMany<ReminderReport>(id, "reminder_id");
        }


        public ReminderModel findByModel(BaseModel item)
        {
            int id = item.getId();

            // Matches on the linked record's table and id. If several reminders share the pair,
            // the first returned row is used; null means there is none.
            var models = new ReminderModel().Query().Where("table_name", item.table).Where("table_id", id).Get<ReminderModel>();

            if (models.Count() == 0)
            {
                return null;
            }

            return models.First();
        }

        public bool removeByModel(BaseModel item)
        {
            // An id of 0 counts as an unsaved record, so no delete is issued. Otherwise every
            // reminder linked to that table and id is deleted, and true is returned whatever the
            // row count.
            if (item.getId() == 0)
            {
                return false;
            }
            else
            {
                new ReminderModel().Query().Where("table_name", item.table).Where("table_id", item.getId()).Delete();
                return true;

            }
        }

        public ReminderModel insertUpdateByModel(ReminderModel item)
        {
            if (item.cat_name != "")
            {
                // Looks for an is_default category whose key equals the linked table name. If none
                // exists, one is created with that key and cat_name, so later calls for that table
                // reuse it.
                var catExits = new ReminderCat().Query().Where("key", item.table_name).Where("is_default", "!=", 0).Get<ReminderCat>();
                ReminderCat cat;
                if (catExits.Count() == 0)
                {
                    cat = new ReminderCat().InsertGet<ReminderCat>(new { user_id = Auth.userId, key = item.table_name, title = item.cat_name, is_default = true });
                }
                else
                {
                    cat = catExits.First();
                }

                item.cat_id = cat.id;
            }

            // The columns to write. A cat_id of 0 becomes null, and a start or end date whose Year
            // is 1 (the DateTime default) is written as null.
            var included = new
            {
              user_id = item.user_id,
              cat_id = item.cat_id == 0 ? null: item.cat_id + "",
              type = item.type,
              title = item.title,
              description = item.description,
              start_date =item.start_date.Year == 1 ? null : Carbon.convertObjectStr(item.start_date, "yyyy-MM-dd HH:mm:ss"),
              end_date =item.end_date.Year == 1 ? null : Carbon.convertObjectStr(item.end_date, "yyyy-MM-dd HH:mm:ss"),
              repeat_date = item.repeat_date,
              status = item.status,
              table_name = item.table_name,
              table_id = item.table_id,
              repeat_count = item.repeat_count

            };
            // An id of 0 means a new row, and the inserted row is returned. Otherwise the row is
            // updated by id and the passed item is returned, carrying any cat_id set above.
            if (item.id == 0)
            {
                return new ReminderModel().InsertGet<ReminderModel>(included);
            }
            else
            {

                new ReminderModel().Query().Where("id",item.id).Update(included);

                return item;
            }
        }
        public void submit()
        {
            last_view = null;
            repeat_date = null;
            var now = Carbon.Now();
            var endDate = end_date;
            switch (this.type)
            {

                case "daily":
                    // Daily ignores the old end_date and sets the next due moment to 24 hours
                    // after now.
                    end_date = now.AddDays(1);
                    break;
                case "weekly":
                    endDate = end_date.AddDays(7);
                    // Steps forward a week at a time until the date is after today. Example: with
                    // end_date on day 1 and today on day 20, it passes day 8 and day 15 and keeps
                    // day 22.
                    while (endDate <= now.Date)
                    {
                        endDate = endDate.AddDays(7);
                    }
                    this.end_date = endDate;
                    break;
                case "monthly":
                    // Monthly and yearly start from Carbon.convertToPersion's result and keep
                    // adding a period until the value is after today's date.
                    endDate = (DateTime)Carbon.convertToPersion(end_date).AddMonths(1);
                    while (endDate <= now.Date)
                    {
                        endDate = endDate.AddMonths(1);
                    }
                    this.end_date = endDate;
                    break;
                case "yearly":
                    endDate = (DateTime)Carbon.convertToPersion(end_date).AddYears(1);
                    while (endDate <= now.Date)
                    {
                        endDate = endDate.AddYears(1);
                    }
                    this.end_date = endDate;
                    break;
                case "one":
                    // One-time reminders keep their end_date and are switched off.
                    status = false;
                    break;
            }


            // Only these four columns are written; title, description and the rest stay as stored.
            this.update(new { end_date = this.end_date, last_view = last_view, repeat_date=repeat_date, status = status });
        }

        public void markViewed()
        {
            this.last_view = Carbon.Now();
            this.repeat_count = this.repeat_count + 1;
            // Once last_view is written, the ScheduleReminder query excludes this row until
            // today's date moves past the date of last_view.
            this.update(new { last_view = Carbon.convertObjectStr(last_view, "yyyy-MM-dd HH:mm:ss"), repeat_count= repeat_count });

        }
    }
}
