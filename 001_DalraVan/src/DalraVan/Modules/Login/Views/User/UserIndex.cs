/*
 * WPF page that lists all users in a grid with new, edit and delete actions. New and edit open a
 * UserForm in a HandyControl dialog and reload the grid through its callbackClose. Delete asks for
 * confirmation, refuses the admin and the logged-in user, then removes the row and reloads.
 */
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Login.Model;
using HandyControl.Controls;
using SqlKata.Execution;

namespace DalraVan.Modules.Login.Views.User
{
    /// <summary>
    /// Interaction logic for UserIndex.xaml
    /// </summary>
    public partial class UserIndex : Page
    {
        public UserIndex()
        {
            InitializeComponent();
            refreshGrid();
        }

        protected void refreshGrid()
        {
            // Runs a fresh query on every call, so the grid shows rows added, edited or removed
            // since the last load.
            itemsGrid.ItemsSource = new UserModel().Query().Get<UserModel>();
        }

        private void btn_new_click(object sender, RoutedEventArgs e)
        {

            // Passing null opens the form for a new user, while the edit handler passes the
            // selected row.
            UserForm UserFormDialog = new UserForm(null);
            UserFormDialog.callbackClose = () => refreshGrid();
            Dialog.Show(UserFormDialog);
        }

        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            var msgRes = HandyControl.Controls.MessageBox.Show("آیا از حذف این کاربر مطمئن هستید", "حذف کاربر", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (msgRes != MessageBoxResult.Yes)
            {
                return;
            }


            // Each row's button carries that row's UserModel as its DataContext, which tells the
            // handler which user to act on.
            var btn = sender as Button;
            var item = btn.DataContext as UserModel;
            // Blocks deleting the admin (id 1) and the user of the current session, whose id comes
            // from Auth.userId.
            if (item.is_admin || item.id == global::Modules.Login.Auth.userId)
            {
                MessageBoxC.Show("امکانان حذف کاربر جاری یا کابر ادمین وجود ندارد");
                return;
            }
            item.delete();
            refreshGrid();

        }
        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            var item = btn.DataContext as UserModel;

            UserForm UserFormDialog = new UserForm(item);
            UserFormDialog.callbackClose = () => refreshGrid();
            Dialog.Show(UserFormDialog);

        }
    }
}
