/*
 * Page that lists reminder categories and the reminders in the selected one, with an extra unsaved
 * "all" entry at the top. reminderCat holds the current filter, and refreshReminders reads it, so
 * refreshCats must run first. Add and edit dialogs for reminders reload the list through
 * callbackClose; category dialogs are modal, so the category list is reloaded once ShowDialog
 * returns. Deleting the selected category resets the filter to "all".
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Reminder.Helper;
using DalraVan.Modules.Reminder.Model;
using HandyControl.Controls;
using Modules.Login;
using SqlKata.Execution;

namespace DalraVan.Modules.Reminder.Views
{
    /// <summary>
    /// Interaction logic for IndexReminder.xaml
    /// </summary>
    public partial class IndexReminder : Page
    {
        /// <summary>
        /// Current category filter; it is null only before the first refreshCats or just after the
        /// selected category is deleted.
        /// </summary>
        protected ReminderCat reminderCat;
        public IndexReminder()
        {
            InitializeComponent();
            refreshCats();
            refreshReminders();
        }
        
        protected void refreshCats()
        {
            // Never saved, so the id checks below treat this entry as "all categories".
            var allCat = new ReminderCat()
            {
                title = "همه"
            };
            var list = new ReminderCat().Query().Get<ReminderCat>().Prepend(allCat);
            // On first load or after deletion, the filter falls back to the "all" entry.
            if (reminderCat == null)
                reminderCat = allCat;
            list_cat.ItemsSource = list;
            // The first row is selected only when the filter is "all"; with a real category the
            // list is rebuilt with new objects, while reminderCat keeps filtering by its id.
            if(reminderCat.id == 0)
                list_cat.SelectedIndex = 0;
        }
        protected void refreshReminders()
        {
            // The cat_id filter is added only for a real category; for the "all" entry every
            // reminder is returned.
            list_reminder.ItemsSource = new ReminderModel().Query()
                .When(reminderCat.id != 0,q=>q.Where("cat_id",reminderCat.id))
                .Get<ReminderModel>();
        }
        private void list_cat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores events that only remove a selection, such as when ItemsSource is replaced.
            if (e.AddedItems.Count == 0) return;
            reminderCat = (ReminderCat)e.AddedItems[0];
            refreshReminders();
        }

        private void btn_new_reminder_click(object sender, RoutedEventArgs e)
        {
            var d = new FormReminder();
            d.callbackClose = refreshReminders;

            Dialog.Show(d);
        }

        private void btn_new_cat_click(object sender, RoutedEventArgs e)
        {
            var formCat = new FormReminderCat();
            formCat.ShowDialog();
            refreshCats();
            
            
        }

        private void btn_del_reminder_click(object sender, RoutedEventArgs e)
        {
            var btn = (System.Windows.Controls.Button)sender;
            var item = (ReminderModel)btn.DataContext;
            MessageBoxResult result = HandyControl.Controls.MessageBox.Show("آیا از حذف این یادآوری مطمئن هستید", "حذف یادآوری", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None);
            if (result != MessageBoxResult.Yes) return;
            item.delete();
            refreshReminders();
        }

        private void btn_edit_reminder_click(object sender, RoutedEventArgs e)
        {
            var btn = (System.Windows.Controls.Button)sender;
            var item = (ReminderModel)btn.DataContext;
            // Reloads the row from the database so the form shows current values, not the copy
            // cached in the list.
            item.refresh<ReminderModel>();
            var d = new FormReminder(item);
            d.callbackClose = refreshReminders;
            Dialog.Show(d);
        }



       

        private void btn_del_cat_click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var item = (ReminderCat)btn.DataContext;
            // The synthetic "all" entry cannot be deleted.
            if (item.id == 0) return;
            if(item.is_default)
            {
                MessageBoxC.Show("دسته بندی های پیشفرض را نمی توانید حذف کنید");
                return;
            }
            MessageBoxResult result = HandyControl.Controls.MessageBox.Show("آیا از حذف این دسته مطمئن هستید", "حذف گروه", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None);
            if (result != MessageBoxResult.Yes) return;
            item.delete();
            // If the deleted category was the active filter, clearing it makes refreshCats fall
            // back to "all" so reminders are not filtered by a missing id.
            if (reminderCat != null && reminderCat.id == item.id)
                reminderCat = null;
            refreshCats();
            refreshReminders();
            
        }

        private void btn_edit_cat_click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var item = (ReminderCat)btn.DataContext;
            // The "all" entry has no row to edit.
            if (item.id == 0) return;
            
            var formCat = new FormReminderCat(item);
            formCat.ShowDialog();
            refreshCats();
        }

        private void btn_test_job_click(object sender, RoutedEventArgs e)
        {
            // Runs the scheduled reminder job once on demand, then shows a confirmation box.
            ScheduleReminder s = new ScheduleReminder();
            s.onRun();
            System.Windows.MessageBox.Show("Ok");
        }
    }
}
