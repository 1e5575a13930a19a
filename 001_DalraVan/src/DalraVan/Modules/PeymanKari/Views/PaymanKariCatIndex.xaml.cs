/*
 * Shows PaymanKariCatModel rows in itemsGrid and opens PaymanKariCatForm dialogs to add or edit
 * them. Rows are deleted after a Yes confirmation. Each change ends in refreshItemsGrid, either
 * directly or through the form's callbackClose, so the grid reloads from a new query every time.
 * The search field keeps the last search-bar text and narrows that query whenever it is not empty.
 */
using HandyControl.Interactivity;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.PeymanKari.Model;
using SqlKata.Execution;
using WinForms = System.Windows.Forms;

namespace DalraVan.Modules.PeymanKari.Views
{
    /// <summary>
    /// Interaction logic for PaymanKariCatIndex.xaml
    /// </summary>
    public partial class PaymanKariCatIndex : Border
    {
        /// <summary>
        /// Empty means no filter. The value persists between refreshes, so reloads after saves and
        /// deletes keep the current search.
        /// </summary>
        public string search = "";
        public PaymanKariCatIndex()
        {
            InitializeComponent();
            this.refreshItemsGrid();
        }
        public void refreshItemsGrid()
        {
            // A new query is built on every call. The true argument makes SqlKata's LIKE
            // case-sensitive. For example, a search of ab becomes the pattern %ab%, which matches
            // names containing ab anywhere.
            itemsGrid.ItemsSource = (new PaymanKariCatModel()).Query()
            .When(search != "", q => q.WhereLike("name", "%" + search + "%", true))
            .Get<PaymanKariCatModel>();
        }
        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            var form = new PaymanKariCatForm();
            form.callbackClose = refreshItemsGrid;
            HandyControl.Controls.Dialog.Show(form);
        }

        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            var result = HandyControl.Controls.MessageBox.Show("آیا از حذف این دسته مطمئن هستید", "حذف دسته", MessageBoxButton.YesNo,
            MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            var obj = (sender as Button);
            // The clicked button's DataContext is taken as the row's model to delete.
            var item = (obj.DataContext as PaymanKariCatModel);
            item.delete();
            this.refreshItemsGrid();
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            var obj = (sender as Button);
            var item = (obj.DataContext as PaymanKariCatModel);
            // The grid's own object is handed over, so the dialog edits the instance the grid
            // shows, not a copy.
            var form = new PaymanKariCatForm(item);
            form.DataContext = item;
            form.callbackClose = refreshItemsGrid;
            HandyControl.Controls.Dialog.Show(form);
        }

        private void SearchBar_OnSearchStarted(object sender, HandyControl.Data.FunctionEventArgs<string> e)
        {
            // Each search replaces the previous text. Searching with an empty bar brings back
            // every row.
            search = e.Info;
            refreshItemsGrid();
        }
    }
}
