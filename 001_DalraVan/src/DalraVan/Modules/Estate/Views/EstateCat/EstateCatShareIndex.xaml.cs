/*
 * Shows and edits which users may access one estate category. The constructor loads the category's
 * current shares into an observable collection that is bound to the list. The add button opens a
 * user picker that leaves out users who already have access, and the delete button removes a share
 * after the user confirms. After each insert or delete, the grid is reloaded from cat.share() and
 * the optional callbackClose is invoked.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using SqlKata.Execution;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Estate.Views.EstateCat
{
    public partial class EstateCatShareIndex : Border
    {
        /// <summary>
        /// Optional hook run after each add or remove; when it is null, no one is notified.
        /// </summary>
        public Action callbackClose = null;
        public EstateCatModel cat = null;
        /// <summary>
        /// Bound once as the list's ItemsSource in the constructor, so refreshGrid refills it in
        /// place instead of replacing it.
        /// </summary>
        public ObservableCollection<EstateCatShareModel> shareItems { get; } = new ObservableCollection<EstateCatShareModel>();
        public EstateCatShareIndex(EstateCatModel _cat)
        {
            InitializeComponent();
            cat = _cat;
            box_top.title = "دسترسی کاربران به زونکن: "+cat.name;
            list_items.ItemsSource = shareItems;
            refreshGrid();
        }
        
        public void refreshGrid()
        {
            // Clearing first means repeated calls never duplicate rows, and the collection mirrors
            // the latest result of cat.share().
            shareItems.Clear();
            foreach (var item in cat.share())
            {
                shareItems.Add(item);
            }
        }
        private void btn_new_click(object sender, RoutedEventArgs e)
        {

            // Passes the ids of users who already have access so the form can exclude them; if
            // nobody is left, hasUsers is false and the dialog is not shown.
            var estateCatShareForm=new EstateCatShareForm(shareItems.Select(q => q.user_id).ToList());
            if (!estateCatShareForm.hasUsers)
            {
                MessageBoxC.ShowOk("همه ی کاربران به این زونکن دسترسی دارند");
                return;
            }
            estateCatShareForm.callbackClose = new Action<int>((userId) => {
                insert(userId);
            });
            HandyControl.Controls.Dialog.Show(estateCatShareForm);
        }


        protected void insert(int userId)
        {
            // Looks for an existing cat_id/user_id row first, so picking a user who already has
            // access inserts nothing but still refreshes the grid and fires the callback.
            if (new EstateCatShareModel().Query().Where("cat_id", cat.id).Where("user_id", userId).FirstOrDefault() == null)
            {
                new EstateCatShareModel().Insert(new
                {
                    cat_id = cat.id,
                    user_id = userId,
                });
            }
            
            refreshGrid();
            if (callbackClose != null)
            {
                callbackClose();
            }
        }
        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            EstateCatShareModel estateCatShareModel = button.DataContext as EstateCatShareModel;
            MessageBoxResult result = HandyControl.Controls.MessageBox.Show($"آیا از حذف دسترسی این کاربر مطمئن هستید  ({estateCatShareModel.user.full_name})", "حذف دسترسی کاربر به زونکن", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }


            // The model comes from the clicked button's DataContext, and it is deleted only after
            // an explicit Yes.
            estateCatShareModel.delete();
            refreshGrid();
            if (callbackClose != null)
            {
                callbackClose();
            }
        }
    }
}
