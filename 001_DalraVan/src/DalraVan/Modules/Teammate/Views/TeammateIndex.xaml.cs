/*
 * Lists teammate records in a grid filtered by a search text, and opens FormTeammate to add or
 * edit a record. Each form gets refreshItemsGrid as callbackClose, so the grid reloads after every
 * save. Deleting asks for confirmation, deletes the row bound to the clicked button and then
 * reloads.
 */
using Dapper;
using HandyControl.Controls;
using Humanizer;
using System.IO.Compression;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Core;
using DalraVan.Modules.Bank;
using DalraVan.Modules.Core.Classes;
using System.Windows.Controls.Primitives;



namespace DalraVan.Modules.Teammate.Views
{
    public partial class TeammateIndex : Page
    {
        /// <summary>
        /// An empty string means no filter; the search bar handler sets it.
        /// </summary>
        public string search = "";
        public TeammateIndex()
        {
            InitializeComponent();
            this.refreshItemsGrid();
        }
        public void refreshItemsGrid()
        {
            // With a non-empty search, one grouped condition ORs six LIKE tests. Searching "0912"
            // returns any teammate whose name, family, national code, mobile, phone or address
            // contains "0912". An empty search returns every row.
            itemsGrid.ItemsSource = new global::Modules.Teammate.Model.TeammateModel()
                .Query()
                .When(this.search != "", q => q.Where(w => w.WhereLike("name", "%" + this.search + "%").OrWhereLike("fmaily", "%" + this.search + "%")
                .OrWhereLike("national_code", "%" + this.search + "%")
                .OrWhereLike("mobile", "%" + this.search + "%")
                .OrWhereLike("phone", "%" + this.search + "%")

                .OrWhereLike("address", "%" + this.search + "%")))
                .Get<global::Modules.Teammate.Model.TeammateModel>();

        }
        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            FormTeammate form = new FormTeammate();
            form.callbackClose = this.refreshItemsGrid;
            Dialog.Show(form);
        }
        
        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            var result = HandyControl.Controls.MessageBox.Show("آیا از حذف این کارمند مطمئن هستید", "حذف کارمند", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
                return;
            Button button = (Button)sender;

            // The button's DataContext is the grid row's bound item, so this is the teammate of
            // the clicked row.
            global::Modules.Teammate.Model.TeammateModel record = (global::Modules.Teammate.Model.TeammateModel)button.DataContext;

            record.delete();
            this.refreshItemsGrid();
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            global::Modules.Teammate.Model.TeammateModel record = (global::Modules.Teammate.Model.TeammateModel)button.DataContext;
            FormTeammate form = new FormTeammate(record);
            form.callbackClose = this.refreshItemsGrid;
            Dialog.Show(form);
        }
        private void SearchBar_OnSearchStarted(object sender, HandyControl.Data.FunctionEventArgs<string> e)
        {
            // The text is stored before reloading because refreshItemsGrid reads this field.
            search = e.Info;
            this.refreshItemsGrid();
        }
    }

}
