/*
 * Lists checks in a grid and handles new, edit, delete and search. refreshItemsGrid reloads the
 * grid under the search term in BoxSearch. It is called by the constructor, the search bar, a
 * delete, and the callbackClose of each FormCheck dialog. New and edit open FormCheck in a
 * HandyControl dialog; edit passes the row taken from the clicked button's DataContext.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Reminder.Model;
using HandyControl.Controls;
using HandyControl.Data;
using Modules.Bank.Model;
using Modules.Check.Model;
using SqlKata.Execution;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Check.Views
{
    /// <summary>
    /// Interaction logic for CheckIndex.xaml
    /// </summary>
    public partial class CheckIndex : Page
    {
        
        /// <summary>
        /// The current search term. An empty term means no filter, and the term stays set across
        /// reloads, so deletes and saves keep the filter.
        /// </summary>
        public string BoxSearch = "";
        public CheckIndex()
        {
            InitializeComponent();
            refreshItemsGrid();
        }
        public void refreshItemsGrid()
        {
            // Runs the query at once. When BoxSearch is "Ali", it adds sender LIKE '%Ali%'; when
            // it is empty, no sender filter is added.
            itemsGrid.ItemsSource = new CheckModel().Query().When(this.BoxSearch != "", (query) =>
            {
                return query.WhereLike("sender", "%" + this.BoxSearch + "%");
            }).Get<CheckModel>();
        }

        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            var fc = new FormCheck();
            fc.callbackClose = this.refreshItemsGrid;
            HandyControl.Controls.Dialog.Show(fc);
        }

        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageBoxResult = HandyControl.Controls.MessageBox.Show("آیا از حذف این بانک مطمئن هستید", "حذف بانک", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
            if (messageBoxResult != MessageBoxResult.Yes) {
                return ;
            }
            Button btn = (Button)sender;
            CheckModel check = (CheckModel)btn.DataContext;

            // Deletes the check row first and then its reminder, and reloads the grid so the row
            // disappears.
            new CheckModel().Query().Where("id", check.id).Delete();
            new ReminderModel().removeByModel(check);

            refreshItemsGrid();
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;
            CheckModel check = (CheckModel)btn.DataContext;
            var fc = new FormCheck(check);
            fc.callbackClose = this.refreshItemsGrid;
            HandyControl.Controls.Dialog.Show(fc);
        }

        private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
        {
            this.BoxSearch = e.Info;
            refreshItemsGrid();
        }
    }
}
