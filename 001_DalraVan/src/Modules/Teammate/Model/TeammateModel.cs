/*
 * Maps one row of the teammates table to an object, with its columns as properties. status_label
 * turns the status code into a display text. reminder() follows the optional reminder_id link to a
 * ReminderModel through belongsTo. delete() removes that linked reminder first and then the
 * teammate row, so a deleted teammate leaves no reminder behind.
 */
using System;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Reminder.Model;
using FluentMigrator.Infrastructure;

namespace Modules.Teammate.Model
{
    public class TeammateModel : BaseModel
    {
        public int id { set; get; }
        public int user_id { set; get; }
        public int? reminder_id { set; get; }
        public string name { set; get; }
        public string fmaily { set; get; }
        public string national_code { set; get; }
        public string mobile { set; get; }
        public string phone { set; get; }
        public string address { set; get; }
        public string employee_type { set; get; }
        public DateTime? employe_date { set; get; }
        public string status { set; get; }
        public string description { set; get; }
        public string full_name { set; get; }
        /// <summary>
        /// Only "start" and "end" have labels. Any other value, including null, yields an empty
        /// string.
        /// </summary>
        public string status_label
        {
            get
            {
                switch (status)
                {
                    case "start":
                        return "در حال همکاری";
                    case "end":
                        return "پایان همکاری";
                    default:
                        return "";
                }
            }
        }

        public TeammateModel()
        {
            // The table name must match the one created by AddTeammateTable, or queries go to a
            // missing table.
            table = "teammates";
        }

        public ReminderModel reminder()
        {
            // A null or 0 reminder_id both mean no reminder, so belongsTo is never called with an
            // empty id.
            if (reminder_id == 0 || reminder_id == null)
            {
                return null;
            }

            // The cast to int is safe here, since null was ruled out above.
            return belongsTo<ReminderModel>((int)reminder_id, modelKey: "id");
        }

        /// <summary>
        /// Deletes the linked reminder, if any, before the row itself, and returns only the base
        /// delete's result.
        /// </summary>
        public bool delete()
        {
            var reminder = this.reminder();
            if (reminder != null)
            {
                reminder.delete();
            }
            return base.delete();
        }

    }
}
