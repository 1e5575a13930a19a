/*
 * Shows blacklisted mobile numbers in a grid and lets the user add or delete entries. Adding and
 * deleting both re-query the whole table through refresh, so the grid always shows stored rows
 * rather than local edits.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Notification.Classes;
using DalraVan.Modules.Notification.Model;
using SqlKata.Execution;

namespace DalraVan.Modules.Notification.Views
{
    public partial class SmsBlacklist : Border
    {
        public SmsBlacklist()
        {
            InitializeComponent();
            refresh();
        }

        private void refresh()
        {
            // Descending id puts the most recently added rows first.
            itemsGrid.ItemsSource = new SmsBlacklistModel().Query().OrderByDesc("id").Get<SmsBlacklistModel>();
        }

        private void btn_add_click(object sender, RoutedEventArgs e)
        {
            string m = MobileHelper.normalize(input_mobile.Text);
            // A null result from normalize stops here with a message, so nothing is saved and the
            // input stays.
            if (m == null)
            {
                MessageBoxC.Show("شماره موبایل معتبر نیست");
                return;
            }
            // A number already listed is not saved again, but the field is still cleared and the
            // grid refreshed.
            if (!SmsBlacklistModel.all().Contains(m))
            {
                new SmsBlacklistModel { mobile = m, created_at = Carbon.Now() }.save<SmsBlacklistModel>();
            }
            input_mobile.Text = "";
            refresh();
        }

        private void btn_delete_click(object sender, RoutedEventArgs e)
        {
            // The row's model comes from the button's DataContext. If it is not a
            // SmsBlacklistModel, nothing is deleted, but the grid still refreshes.
            if ((sender as Button).DataContext is SmsBlacklistModel m) m.delete();
            refresh();
        }
    }
}
