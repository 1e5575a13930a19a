/*
 * Page that lists stored passwords in itemsGrid, with add, edit, delete, copy-to-clipboard and a
 * name search. Every change path ends in refreshGrid, which re-queries the table and replaces
 * ItemsSource instead of patching the bound list.
 */
using System.Windows;
using System.Windows.Controls;
using SqlKata.Execution;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Password.Model;
using HandyControl.Controls;
using HandyControl.Data;
using MessageBox = HandyControl.Controls.MessageBox;

namespace DalraVan.Modules.Password.Views
{
    public partial class PasswordPage : Page
    {
        /// <summary>
        /// An empty string means no filter; the search bar sets this before calling refreshGrid.
        /// </summary>
        public string search = "";

        public PasswordPage()
        {
            InitializeComponent();

            refreshGrid();
        }

        public void refreshGrid()
        {
            

            // Results come newest first. The LIKE clause is added only when search is non-empty,
            // so a search for "bank" becomes name LIKE '%bank%'. Get runs synchronously.
            itemsGrid.ItemsSource = new PassPackModel().Query()
                .OrderByDesc("id")
                .When(search != "", q => q.WhereLike("name", "%" + search + "%"))
                .Get<PassPackModel>();
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var item = (PassPackModel)button.DataContext;
            // Clipboard.SetText throws on null, so entries saved without a password are skipped.
            if (item.password == null)
                return;
            Clipboard.SetText(item.password);
        }

        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            PasswordForm item = new PasswordForm();
            // The form calls this only after a successful save, so the grid reloads once per saved
            // entry.
            item.callbackClose = refreshGrid;
            Dialog.Show(item,"");
        }
        

        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var item = (PassPackModel)btn.DataContext;

            var result = MessageBox.Show("آیا از حذف این رمز عبور مطمئن هستید","حذف رمز عبور", MessageBoxButton.YesNo,MessageBoxImage.Question);

            if (result != MessageBoxResult.Yes)
                return;

            // The row is deleted only on an explicit Yes; any other result leaves it in place.
            item.delete();
            refreshGrid();
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            var btn = (Button) sender;
            var item = (PassPackModel) btn.DataContext;
            PasswordForm form = new PasswordForm(item);
            form.callbackClose = refreshGrid;
            Dialog.Show(form);
        }

        private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
        {
            // e.Info becomes the new filter, and an empty value clears it.
            search = e.Info;
            refreshGrid();
        }
    }
}
