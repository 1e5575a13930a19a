/*
 * Lists estate categories and opens dialogs to add, edit, share or delete them. Each change
 * reloads the grid through refreshGrid and passes the change outward through callbackClose. When
 * sharing is active, each category gets a comma-joined list of the names of the users it is shared
 * with, built from the share rows and the user table.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Login.Model;
using HandyControl.Controls;
using HandyControl.Interactivity;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using MessageBox = HandyControl.Controls.MessageBox;

namespace DalraVan.Modules.Estate.Views.EstateCat
{
    /// <summary>
    /// Interaction logic for EstateCatIndex.xaml
    /// </summary>
    public partial class EstateCatIndex : Border
    {
        public Action callbackClose;
        public EstateCatIndex()
        {
            InitializeComponent();

            // The first load runs through CoreHelper.taskUi, not directly in the constructor.
            CoreHelper.taskUi(() =>
            {
                refreshGrid();
            });
        }

        public void refreshGrid()
        {

            var dataset = new EstateCatModel().Query().Get<EstateCatModel>().ToList();
            fillShareUsersName(dataset);
            list_items.ItemsSource = dataset;
        }

        /// <summary>
        /// This mutates the models in the list, so it has to run before the list is bound to the
        /// grid.
        /// </summary>
        protected void fillShareUsersName(List<EstateCatModel> items)
        {
            // Without a network database and the share_data setting, the items are left untouched
            // and no share columns are filled.
            if (!isShareActive())
            {
                return;
            }

            foreach (var item in items)
            {
                item.is_share_active = true;
            }

            // All share rows are read once. Only the users they reference are fetched, with
            // duplicate ids removed by Distinct.
            var shares = new EstateCatShareModel().Query().Get<EstateCatShareModel>().ToList();

            if (shares.Count == 0)
            {
                return;
            }

            var users = new UserModel().Query()
                .WhereIn("id", shares.Select(q => q.user_id).Distinct())
                .Get<UserModel>().ToList();

            foreach (var item in items)
            {
                // Shares whose user row no longer exists are dropped. For example, shares for
                // users 3 and 9 where only user 3 exists give a single name.
                var userIds = shares.Where(q => q.cat_id == item.id).Select(q => users.FirstOrDefault(u => u.id == q.user_id)).Where(u => u != null).Select(u => u.full_name);
                item.share_users_name = string.Join("، ", userIds);
            }
        }

        protected bool isShareActive()
        {
            return DB.isNetwork && DalraVan.Modules.Setting.Model.SettingModel.getBool("share_data");
        }

        private void btn_item_share_click(object sender, RoutedEventArgs e)
        {
            var btn_sender = (Button)sender;
            // The popup is closed before the dialog opens, and the button's DataContext is still
            // read afterwards.
            CoreHelper.closePopup((Button)sender);

            var item = (btn_sender.DataContext as EstateCatModel);

            var win = new EstateCatShareIndex(item);
            win.callbackClose = refreshGrid;
            HandyControl.Controls.Dialog.Show(win);
        }

        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            var sender_button = sender as Button;
            var res = MessageBox.Show("آیا از حذف این ایتم مطمئن هستید", "حذف ایتم", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (res == MessageBoxResult.Yes)
            {
                var item = sender_button.DataContext as EstateCatModel;

                // Protected rows are refused after the confirmation has already been answered.
                if (item.is_delete)
                {
                    MessageBox.Show("این مورد قابل حذف نیست");
                    return;
                }

                item.delete();
           

                // The category's share rows are removed separately after the row itself is
                // deleted.
                new EstateCatShareModel().Query().Where("cat_id", item.id).Delete();


                refreshGrid();
                callbackClose?.Invoke();
            }
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            var sender_button = (Button)sender;

            var item = sender_button.DataContext as EstateCatModel;


            if (item.is_delete)
            {
                MessageBox.Show("این مورد قابل ویرایش نیست");
                return;
            }
            // The form edits a clone, so a cancelled edit leaves the grid's object unchanged.
            // Changes appear only through the refresh.
            var win = new EstateCatForm(item.Clone() as EstateCatModel);

            win.callbackClose = () =>
            {
                refreshGrid();
                callbackClose?.Invoke();
            };
            HandyControl.Controls.Dialog.Show(win);
        }

        private void brn_new_item_Click(object sender, RoutedEventArgs e)
        {
            var win = new EstateCatForm();
            win.callbackClose = () =>
            {
                refreshGrid();
                callbackClose?.Invoke();
            };
            HandyControl.Controls.Dialog.Show(win);
        }
    }
}
