/*
 * Shows every role in a grid and opens PermissionForm dialogs to create or edit one, passing
 * refreshGrid as callbackClose so the grid reloads after a save. Delete asks for confirmation,
 * deletes the role bound to the clicked row and reloads the grid.
 */
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Permission.Model;
using SqlKata.Execution;

namespace DalraVan.Modules.Permission.Views
{
    public partial class PermissionIndex : Page
    {
        public PermissionIndex()
        {
            InitializeComponent();
            refreshGrid();

        }

        protected void refreshGrid()
        {
            // Loads every role on each call, with no filter or paging.
            itemsGrid.ItemsSource = new UserRoleModel().Query().Get<UserRoleModel>();
        }
        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            PermissionForm PermissionForm = new PermissionForm();
            PermissionForm.callbackClose = refreshGrid;
            HandyControl.Controls.Dialog.Show(PermissionForm);
        }
        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            var res = HandyControl.Controls.MessageBox.Show("آیا از حذف این نقش مطمئن هستید", "حذف نقش", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                var buttonSender = sender as Button;
                // Each row's button takes the UserRoleModel of that row as its DataContext, which
                // is how the clicked role is found.
                var item = buttonSender.DataContext as UserRoleModel;
                item.delete();
                refreshGrid();
            }

        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            var buttonSender = sender as Button;
            var item = buttonSender.DataContext as UserRoleModel;
            PermissionForm PermissionForm = new PermissionForm(item);
            PermissionForm.callbackClose = refreshGrid;
            HandyControl.Controls.Dialog.Show(PermissionForm);

        }

    }
}
