/*
 * Edits one reminder in a dialog: it loads the category list and, for a saved reminder, its fields
 * and reports, then inserts or updates the reminder row on save. Reports added before the reminder
 * is first saved are stored with reminder_id 0. On insert they are moved to the new id, so rows
 * with id 0 left over from an earlier unsaved form are deleted when the form opens. The opener
 * sets callbackClose to reload its own list after a save.
 */
#nullable enable

using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using DalraVan.Modules.Reminder.Model;
using DalraVan.Modules.Core;
using DalraVan.Modules.HandyCenter.Controls;
using DalraVan.Modules.Core.Classes;
using HandyControl.Controls;
using HandyControl.Interactivity;
using SqlKata.Execution;
using Modules.Login;
using HandyControl.Tools.Extension;
using Dapper;

namespace DalraVan.Modules.Reminder.Views
{
    /// <summary>
    /// Interaction logic for FormReminder.xaml
    /// </summary>
    public partial class FormReminder : Border
    {
        /// <summary>
        /// The reminder being edited; an id of 0 means it has not been saved yet and selects the
        /// insert path in saveData.
        /// </summary>
        protected ReminderModel reminder = new ReminderModel();
        public Action? callbackClose;
        public FormReminder(ReminderModel? item = null)
        {
            InitializeComponent();
            // A missing argument becomes a fresh model with id 0, so the form starts in create
            // mode.
            if (item == null) item = new ReminderModel();
            reminder = item;
            // Runs before any report can be added, so only reports created in this form end up
            // attached to the reminder on insert.
            removeReportZero();
            // Must run before fillForm, which looks up the reminder's cat_id among
            // input_cat.Items; with an empty list no category would be selected.
            refreshCats();
            // The default end date is now; fillForm overwrites it for an existing reminder.
            input_end_date.SelectedDateTime = Carbon.Now();
            if (item.id != 0)
            {
                fillForm(item);
                refreshReports();
            }
            else
            {
                // A new reminder has no row to delete.
                btn_del_reminder.Visibility = Visibility.Hidden;
            }
            
        }

        protected void removeReportZero()
        {
            new ReminderReport().Query().Where("reminder_id",0).Delete();
        }

        protected void refreshCats()
        {
            input_cat.ItemsSource = new ReminderCat().Query().Get<ReminderCat>();
        }
        protected void fillForm(ReminderModel item)
        {
            input_status.IsChecked = item.status;
            input_title.Text = item.title;
            input_count.Content = item.repeat_count;
            input_description.Text = item.description;
            input_end_date.SelectedDateTime = item.end_date;
            // Reset first so the repeat checkbox is ticked only when the reminder actually has a
            // repeat date.
            input_repeat_date_bool.IsChecked = false;
            if (item.repeat_date != null)
            {
                input_repeat_date_bool.IsChecked = true;
                input_repeat_date.SelectedDateTime = item.repeat_date;
            }
            // Picks the type item whose Tag text equals the stored type string; if none matches,
            // the combo keeps its current selection.
            var cmp_type = input_type.Items.Cast<ComboBoxItem>().FirstOrDefault(i => i.Tag.ToString() == item.type);
            if (cmp_type != null)
                input_type.SelectedItem = cmp_type;
            var cmp_cat = input_cat.Items.Cast<ReminderCat>().FirstOrDefault(i=>i.id == item.cat_id);
            if(cmp_cat != null)
                input_cat.SelectedItem = cmp_cat;
        }

        private void btn_save_click(object sender, RoutedEventArgs e)
        {
            saveData();
        }

        protected void saveData()
        {
            //validation
            var cat = input_cat.SelectedItem as ReminderCat;
            if(cat == null)
            {
                MessageBoxC.Show("لطفا دسته بندی را انتخاب کنید");
                return;
            }
            if(input_end_date.SelectedDateTime== null)
            {
                MessageBoxC.Show("لطفا تاریخ یادآوری را انتخاب کنید");
                return;
            }
            var type = input_type.SelectedItem as ComboBoxItem;
            var status = input_status.IsChecked;
            // Checking status clears last_view to null, otherwise the stored value is kept; a new
            // reminder (user_id 0) gets the logged-in user; repeat_date is null unless its
            // checkbox is ticked; dates are written as "yyyy-MM-dd HH:mm:ss" strings.
            var data = new
            {
                last_view = status == true ? null as DateTime? : reminder.last_view,
                user_id = reminder.user_id == 0 ? Auth.userId : reminder.user_id,
                status = status,
                cat_id = cat.id,
                type = type.Tag.ToString(),
                title = input_title.Text,
                description = input_description.Text,
                end_date = Carbon.convertObjectStr(input_end_date.SelectedDateTime, "yyyy-MM-dd HH:mm:ss"),
                repeat_date = input_repeat_date_bool.IsChecked == true ? Carbon.convertObjectStr(input_repeat_date.SelectedDateTime, "yyyy-MM-dd HH:mm:ss") : null,
            };
            if (reminder.id == 0)
            {
                // Reports created while the reminder was unsaved carry reminder_id 0 and are
                // re-pointed to the new row here.
                int insertedId=new ReminderModel().InsertGetId<ReminderModel>(data);
                new ReminderReport().Query().Where("reminder_id", 0)
                        .Update(new { reminder_id = insertedId });
            }
            else
            {
                new ReminderModel().Query().Where("id", reminder.id)
                    .Update(data);
            }
            // Invoked before closing so the caller's list reloads with the saved data.
            if (callbackClose != null)
                callbackClose();
            ControlCommands.Close.Execute(this, this);
        }

        private void btn_del_click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = HandyControl.Controls.MessageBox.Show("آیا از حذف این یادآوری مطمئن هستید", "حذف گروه", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None);
            if (result != MessageBoxResult.Yes) return;
            // The dialog closes without calling callbackClose, so the opener's list is not
            // reloaded by this path.
            reminder.delete();
            ControlCommands.Close.Execute(this, this);
        }

        private void btn_new_cat_click(object sender, RoutedEventArgs e)
        {
            var formCat = new FormReminderCat();
            formCat.ShowDialog();
            // ShowDialog blocks until the category window closes, so the reload picks up any
            // category just added.
            refreshCats();
        }

        private void btn_new_report(object sender, RoutedEventArgs e)
        {
            // For an unsaved reminder this id is 0, which is how its reports become pending rows
            // that saveData later adopts.
            var t = new FormReminderReport(reminder.id);
            t.callbackClose = refreshReports;
            Dialog.Show(t);
        }
        protected void refreshReports()
        {

            // Newest reports first, ordered by id rather than by date.
            list_report.ItemsSource = new ReminderReport().Query().Where("reminder_id",reminder.id)
                .OrderByDesc("id")
                .Get<ReminderReport>();
        }
        private void btn_edit_report_click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            // Each row's button is bound to the report it shows.
            var item = (ReminderReport)btn.DataContext;
            
             var t = new FormReminderReport(reminder.id,item);
            t.callbackClose = refreshReports;
            Dialog.Show(t);
        }
        private void btn_del_report_click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var item = (ReminderReport)btn.DataContext;
            var result = HandyControl.Controls.MessageBox.Show("آیا از حذف این گزارش مطمئن هستید", "حذف گروه", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None);
            if (result != MessageBoxResult.Yes) return;
            // Deletes the report row, then reloads the list so it disappears.
            item.delete();
            refreshReports();
        }

    }
}
