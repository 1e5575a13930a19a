/*
 * Dialog that adds or edits one report under a reminder whose id is fixed when the form is built.
 * Saving requires a date and a non-empty description. The row is inserted or updated depending on
 * whether an existing report was passed, then callbackClose runs before the dialog closes so the
 * caller can reload its report list. The reminder id may be 0 when the parent reminder is unsaved,
 * and FormReminder reassigns such rows on insert.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Reminder.Model;
using HandyControl.Interactivity;
using Modules.Login;
using SqlKata.Execution;
using Dapper;
using System.Web;

namespace DalraVan.Modules.Reminder.Views
{
    /// <summary>
    /// Interaction logic for FormReminderReport.xaml
    /// </summary>
    public partial class FormReminderReport : Border
    {
        private ReminderReport? reminderReport = null;
        private int reminder_id = 0;
        public Action? callbackClose;
        public FormReminderReport(int reminderId,ReminderReport? item = null)
        {
            InitializeComponent();
            reminder_id = reminderId;
            reminderReport = item;
            // Defaults the report date to now; fillForm replaces it when editing.
            input_created_at.SelectedDateTime = Carbon.Now();
            if(item !=null)
            {
                fillForm(item);
            }
        }

        private void btn_save_click(object sender, RoutedEventArgs e)
        {
            onSave();
        }


        protected void onSave()
        {
            if(input_created_at.SelectedDateTime == null)
            {
                MessageBoxC.Show("تاریخ الزامی است");
                return;
            }

            if(String.IsNullOrEmpty(input_description.Text))
            {
                MessageBoxC.Show("توضیحات الزامی است");
                return;
            }
            var data = new
            {
                user_id = reminderReport == null ? Auth.userId : reminderReport.user_id,
                created_at = Carbon.convertObjectStr(input_created_at.SelectedDateTime, "yyyy-MM-dd HH:mm:ss"),
                description = input_description.Text,
                reminder_id = reminder_id
            };
            if (reminderReport == null)
            {
                new ReminderReport().Insert(data);
            }
            else
            {
                new ReminderReport().Query().Where("id", reminderReport.id)
                    .Update(data);
            }

            if (callbackClose != null)
                callbackClose();
            ControlCommands.Close.Execute(this, this);
        }


        protected void fillForm(ReminderReport item)
        {
            input_created_at.SelectedDateTime = item.created_at;
            input_description.Text = item.description;
        }
    }
}
