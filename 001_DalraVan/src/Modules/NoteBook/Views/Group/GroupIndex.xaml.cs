/*
 * Lists notebook groups in a grid, filtered by the search bar and newest first; it opens dialogs
 * to add or edit a group, asks before deleting one, and navigates to a group's items from its row
 * or button. Each change ends with refreshGrid, which reloads the list from the database.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Login;
using HandyControl.Controls;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Modules.NoteBook.Views.Group
{
    /// <summary>
    /// Interaction logic for GroupIndex.xaml
    /// </summary>
    public partial class GroupIndex : Page
    {
        /// <summary>
        /// Current search text; the empty string means no filter.
        /// </summary>
        protected string SearchBar = "";
        public GroupIndex()
        {
            InitializeComponent();
            refreshGrid();
        }
        protected void refreshGrid()
        {
            // WhereLike is applied only for non-empty text: "abc" gives title LIKE '%abc%' with
            // case-sensitive matching, while "" returns every group ordered by id descending.
            var grid = new Modules.NoteBook.Model.NoteBookGroup().Query()
              .When(SearchBar != "", fx => fx.WhereLike("title", $"%{SearchBar}%", true))
              .OrderByDesc("id")
              .Get<Modules.NoteBook.Model.NoteBookGroup>();
            gridItems.ItemsSource = grid;
        }


        private void insert_group_Click(object sender, RoutedEventArgs e)
        {

            // A null model opens the form for a new group; refreshGrid is handed over as its close
            // callback.
            var form = new FormGroup(null);
            form.callbackClose = refreshGrid;
            Dialog.Show(form);
        }
        private void SearchBar_OnSearchStarted(object sender, HandyControl.Data.FunctionEventArgs<string> e)
        {
            SearchBar = e.Info;
            refreshGrid();
        }

        private void Btn_Row_Del(object sender, RoutedEventArgs e)
        {
            var button = (System.Windows.Controls.Button)sender;
            if (button == null) return;
            var model = (Modules.NoteBook.Model.NoteBookGroup)button.DataContext;
            // Deletion happens only on an explicit Yes; any other answer leaves the group
            // untouched.
            var result = HandyControl.Controls.MessageBox.Show($"آیا از حذف این گروه مطمئن هستید  ({model.title})", "حذف گروه", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.None);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
             // A fresh instance is enough, since deleteById uses only the id passed in.
             new Modules.NoteBook.Model.NoteBookGroup().deleteById(model.id);
            refreshGrid();
        }

        private void btn_cat_view_click(object sender, RoutedEventArgs e)
        {
            var button = (System.Windows.Controls.Button)sender;
            var model = (Modules.NoteBook.Model.NoteBookGroup)button.DataContext;
            DalraVan.Modules.Core.Router.Navigate(new DalraVan.Modules.NoteBook.Views.Item.ItemIndex(model));
        }

        /// <summary>
        /// Clicking the row panel opens the same item page as the view button.
        /// </summary>
        private void brn_view_group_item(object sender, MouseButtonEventArgs e)
        {
            var panel = (System.Windows.Controls.StackPanel)sender;
            var model = (Modules.NoteBook.Model.NoteBookGroup)panel.DataContext;
            DalraVan.Modules.Core.Router.Navigate(new DalraVan.Modules.NoteBook.Views.Item.ItemIndex(model));
        }

        private void btn_group_edit_click(object sender, RoutedEventArgs e)
        {
            var button = (System.Windows.Controls.Button)sender;
            var model = (Modules.NoteBook.Model.NoteBookGroup)button.DataContext;
            var form = new FormGroup(model);
            form.callbackClose = refreshGrid;
            Dialog.Show(form);
        }
    }
}
