/*
 * Shows rent records in a grid, each joined with its estate type name and creating user's name,
 * newest first, and reloads them when the page is built, a search runs, the pager changes or the
 * new-rent dialog closes. The search field narrows the list to one uuid when it is not empty. The
 * static selfPage lets row buttons in RentItemIndex reload this grid after an edit or delete.
 */
using System.Windows.Controls;
using DalraVan.Modules.Core.Classes;

using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using HandyControl.Controls;
using HandyControl.Data;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Model.Rent;
using DalraVan.Modules.Estate.ModelView;
using DalraVan.Modules.Estate.Views.Rent.UserControls;
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.Permission.Classes;

namespace DalraVan.Modules.Estate.Views.Rent
{
    /// <summary>
    /// Interaction logic for RentIndex.xaml
    /// </summary>
    public partial class RentIndex : Page
    {
        /// <summary>
        /// Set in the constructor, so it refers to the most recently created RentIndex, which
        /// RentItemIndex row handlers refresh.
        /// </summary>
        public static RentIndex selfPage { get; set; }
        public string search = "";
        
        
        protected int currentPage = 1;
        protected bool isFirstLoadGrid = true;
        protected IEnumerable<RentModel> estateItems = new List<RentModel>();

        public RentIndex()
        {
            InitializeComponent();
            selfPage = this;
            CoreHelper.taskUi( refreshGrid);
        }

        public void refreshGrid()
        {
            var modeRent = new RentModel();
            var modeUser = new UserModel();
            var modeEnumItem = new EstateEnumItemModel();
            var selectColumns = new List<string>
            {
                modeRent.table + ".*",
                modeEnumItem.table + ".name as estate_type_estate_name",
                modeUser.table + ".full_name as by_user_full_name"
            };
            // Left joins keep rents with no matching type or user, leaving those aliased columns
            // null; the aliases are mapped into RentIndexModel by Get. The uuid filter is an exact
            // match and is added only when search is not empty.
            var estates = modeRent.Query()
                    .OrderByDesc(modeRent.table + ".id")
                    .When(search != "", q => q.Where("uuid", search))
                    .LeftJoin(modeEnumItem.table, q => q.On(modeEnumItem.table + ".id", modeRent.table + ".type_estate_id"))
                    .LeftJoin(modeUser.table, q => q.On(modeUser.table + ".id", modeRent.table + ".user_id"))
                    .Select(selectColumns)
                    .Get<RentIndexModel>()
                ;
            itemsGrid.ItemsSource = estates;
        }


        private void page_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            // The background task hands the whole reload back to the UI thread through
            // Dispatcher.Invoke, because refreshGrid assigns itemsGrid.ItemsSource.
            Task.Run(() => Dispatcher.Invoke(refreshGrid));

        }
        

        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            // When canMessage returns true the handler stops and no form opens.
            if (PermissionHelper.canMessage("EstateRent.Create"))
                return;

            var rentForm = new RentForm(null, true);
            // Passing refreshGrid lets the form reload the list when it invokes this callback.
            rentForm.callBackClose = refreshGrid;
            Dialog.Show(rentForm);
        }

        private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
        {
            // An empty search text clears the uuid filter, since refreshGrid only filters when
            // search differs from "".
            search = e.Info;
            Task.Run(() => Dispatcher.Invoke(refreshGrid));
            
        }

        private void btn_customer_list_click(object sender, RoutedEventArgs e)
        {
            if (PermissionHelper.canMessage("EstateRent.CustomerList"))
                return;

            var rentCustomerListView = new RentCustomerList();
            Dialog.Show(rentCustomerListView);
        }
    }
}
