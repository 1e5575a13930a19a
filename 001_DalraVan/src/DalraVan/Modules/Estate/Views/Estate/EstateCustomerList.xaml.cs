/*
 * Shows estate owners in a grid, newest id first, optionally filtered by a search term. From each
 * row the user can edit that owner or open the estate index filtered by that owner. The query is
 * rebuilt from the search field on every refresh, so both searching and closing the edit dialog
 * reload the grid through refreshGrid.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Views.Owner;
using SqlKata.Execution;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Estate.Views.Estate
{
    /// <summary>
    /// Interaction logic for EstateCustomerList.xaml
    /// </summary>
    public partial class EstateCustomerList : Border
    {
        /// <summary>
        /// An empty string means no filter. The search bar sets it just before each refresh.
        /// </summary>
        public string search = "";
        
        public EstateCustomerList()
        {
            InitializeComponent();
            CoreHelper.taskUi(refreshGrid);
        }

        protected void refreshGrid()
        {
            var owners = new EstateOwnerModel()
                .Query()
                .OrderByDesc("id")
                .When(search != "", query =>
                {
                    // With a term like "912", the grouped OR matches owners whose name, national
                    // code or mobile contains it. With an empty term this Where is skipped and
                    // every owner is returned.
                    return query.Where(q =>
                    {
                        q.OrWhereLike("name", "%" + search + "%", true);
                        q.OrWhereLike("national_code", "%" + search + "%", true);
                        q.OrWhereLike("mobile", "%" + search + "%", true);
                        return q;
                    });
                })
                .Get<EstateOwnerModel>();

            itemsGrid.ItemsSource = owners;
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            EstateOwnerModel item = button.DataContext as EstateOwnerModel;
            EstateOwnerForm form = new EstateOwnerForm(item);
            // The close callback reloads from the database so the grid shows the saved changes.
            // The owner data passed back is ignored.
            form.callbackClose = (EstateOwnerModel data) => this.refreshGrid();
            HandyControl.Controls.Dialog.Show(form);
        }

        private void SearchBar_OnSearchStarted(object sender, HandyControl.Data.FunctionEventArgs<string> e)
        {
            this.search = e.Info;
            CoreHelper.taskUi(refreshGrid);
        }

        private void btn_view_rent_click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            EstateOwnerModel owner = button.DataContext as EstateOwnerModel;
            // A fresh static search model replaces any previous one, carrying the owner tab and
            // owner id, and is assigned before the index page is constructed.
            EstateSearchModel.formData = new EstateSearchModel();
            EstateSearchModel.formData.searchByTab = "owner";
            EstateSearchModel.formData.owner_id = owner.id;
            EstateIndex page = new EstateIndex();
            // Sends the close command for this control before navigating to the index page.
            HandyControl.Interactivity.ControlCommands.Close.Execute(this, this);
            Router.Navigate(page, false);
        }
    }
}
