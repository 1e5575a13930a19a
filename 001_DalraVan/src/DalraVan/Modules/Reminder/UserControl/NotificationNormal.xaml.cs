/*
 * Shows a notification card for one reminder, filled with its title, description and end_date when
 * ScheduleReminder shows it. Edit closes the notification and opens FormReminder for the same
 * model in the dialog named MainDialog. Submit calls ReminderModel.submit to advance or switch off
 * the reminder, then closes the notification.
 */
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Core.Database;

namespace DalraVan.Modules.Reminder.UserControl
{
    /// <summary>
    /// Interaction logic for NotificationNormal.xaml
    /// </summary>
    public partial class NotificationNormal : Border
    {
        /// <summary>
        /// Both buttons act on this same instance, the one that markViewed already updated.
        /// </summary>
        protected Model.ReminderModel reminder;
        public NotificationNormal(Model.ReminderModel item)
        {
            InitializeComponent();
            this.reminder = item;
            this.label_title.Text = this.reminder.title;
            this.label_dec.Text = this.reminder.description;
            this.label_date.Text = Core.Carbon.convertToPersionFormat(this.reminder.end_date, "yyyy-MM-dd HH:mm:ss");
        }
        private void btn_edit_click(object sender, RoutedEventArgs e)
        {

            HandyControl.Interactivity.ControlCommands.CloseWindow.Execute(this);
            var form = new Views.FormReminder(this.reminder);
            HandyControl.Controls.Dialog.Show(form, "MainDialog");
        }
        private void btn_submit_click(object sender, RoutedEventArgs e)
        {
            this.reminder.submit();
            HandyControl.Interactivity.ControlCommands.CloseWindow.Execute(this);
        }
    }
}
