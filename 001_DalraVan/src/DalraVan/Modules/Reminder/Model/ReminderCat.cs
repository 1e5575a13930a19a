/*
 * Stores category rows in reminder_cats, which group reminders through their cat_id. delete first
 * removes each reminder returned by reminders() through that reminder's own delete, so its reports
 * go too, and then deletes the category. insertDefaultGroups adds three fixed categories for the
 * logged-in user.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Modules.Login;
using SqlKata.Execution;
using DalraVan.Modules.Core.Database;
using Microsoft.Win32;

namespace DalraVan.Modules.Reminder.Model
{
    public class ReminderCat : BaseModel
    {

        public int id { get; set; }

        public string title { get; set; }
        public int user_id { get; set; }

        public bool is_default { get;set; }

        public ReminderCat()
        {
            table = "reminder_cats";
        }



        /// <summary>
        /// Declared with new, so this cascade runs only when it is called through a ReminderCat
        /// reference. A call through BaseModel skips it.
        /// </summary>
        public new bool delete()
        {
            var items = this.reminders();

            foreach (var item in items)
            {
                item.delete();
            }
            return base.delete();
        }

        public IEnumerable<ReminderModel> reminders() { return this.hasMany<ReminderModel>(this.id, "cat_id"); }

        public static void insertDefaultGroups()
        {
            new ReminderCat().Insert(new { user_id = Auth.userId, title = "تولد مشتریان", is_default = false });
            new ReminderCat().Insert(new { user_id = Auth.userId, title = "جلسات شرکت", is_default = false });
            new ReminderCat().Insert(new { user_id = Auth.userId, title = "قرارهای ملاقات", is_default = false });
        }
    }
}
