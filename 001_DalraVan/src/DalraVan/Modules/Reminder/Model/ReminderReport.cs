/*
 * Stores report entries in reminder_reports, linked to a reminder by reminder_id and removed when
 * ReminderModel.delete cascades. date_format shows created_at through
 * Carbon.convertToPersionFormat. description_small gives a short preview of the text.
 */
using System;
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
    public class ReminderReport : BaseModel
    {

        public int id { get; set; }
        public int user_id { get; set; }
        public int reminder_id { get; set; }

        public DateTime created_at { get; set; }
        public string description { get; set; }

        public string date_format { get {
                return Carbon.convertToPersionFormat(created_at, "yyyy-MM-dd HH:mm:ss");
            } 
        }
        public string description_small
        {
            get
            {

                var s = Regex.Replace(description, @"\t|\n|\r", "");
                // Tabs and line breaks are removed first. Example: a 30-character text becomes its
                // first 23 characters plus "...", 26 characters in all. Texts of exactly 23
                // characters also get the suffix.
                if (s.Length >= 23)
                {
                    return s.Substring(0, 23) + "...";
                }
                else
                {

                    return s;
                }

            }
        }

        public ReminderReport()
        {
            table = "reminder_reports";

        }
    }
}
