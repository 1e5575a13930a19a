/*
 * Loads rent customers into a grid, newest id first, and filters them by a search term matched
 * against name, national code and mobile. The constructor and the search bar both reload the grid
 * through CoreHelper.taskUi, and refreshGrid reads the shared search field. The edit and view-rent
 * buttons take the row's customer from the button's DataContext and open a dialog whose close
 * callback reloads the grid.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Model.Rent;
using HandyControl.Controls;
using HandyControl.Data;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Estate.Views.Rent
{
    public partial class RentCustomerList : Border
    {
        /// <summary>
        /// An empty string means no filter, so refreshGrid skips the Where clause.
        /// </summary>
        public string search = "";

        public RentCustomerList()
        {
            InitializeComponent();

            CoreHelper.taskUi(() => refreshGrid());
        }

        protected void refreshGrid()
        {
            var items = new RentCustomerModel().Query()
                .OrderByDesc("id")
                .When(search != "",
                    a =>
                        a.Where(q =>
                        {
                            // The three OrWhereLike conditions sit inside one Where group, so a
                            // row matches if any one column contains the term.
                            q.OrWhereLike("full_name", "%" + search + "%");
                            q.OrWhereLike("national_code", "%" + search + "%");
                            q.OrWhereLike("mobile", "%" + search + "%");
                            return q;
                        })
                ).Get<RentCustomerModel>();

            itemsGrid.ItemsSource = items;
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            RentCustomerModel item = btn.DataContext as RentCustomerModel;

            RentCustomerForm dialog = new RentCustomerForm(item, true);
            dialog.callbackClose = (RentCustomerForm data) =>
                refreshGrid();
            Dialog.Show(dialog, "");
        }

        private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
        {
            this.search = e.Info;
            CoreHelper.taskUi(() => refreshGrid());
        }

        private void btn_view_rent_click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            RentCustomerModel item = btn.DataContext as RentCustomerModel;

            var rentModel = item.rent();
            // A customer with no rent opens no dialog.
            if(rentModel != null)
            {
                Dialog.Show(new RentForm(rentModel, true) { callBackClose = refreshGrid }, "");
            }
        }
    }
}
