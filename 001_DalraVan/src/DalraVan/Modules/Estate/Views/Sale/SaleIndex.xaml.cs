/*
 * Lists sales in a grid, joined with the estate type name and the creating user's full name, and
 * filtered by an optional exact uuid search. Construction, page changes and searches all queue
 * refreshGrid through Task.Run onto the dispatcher, so the query runs on the UI thread after the
 * calling code returns. The most recently constructed page is kept in the static selfPage, so row
 * controls can trigger a reload. The new-sale and customer-list buttons stop when the permission
 * check for their key returns true; otherwise they open a dialog.
 */
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Model.Sale;
using DalraVan.Modules.Estate.ModelView;
using DalraVan.Modules.Estate.Views.Sale.UserControls;
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.Permission.Classes;
using HandyControl.Controls;
using HandyControl.Data;
using SqlKata;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace DalraVan.Modules.Estate.Views.Sale;

/// <summary>
/// Interaction logic for SaleIndex.xaml
/// </summary>
public partial class SaleIndex : Page
{
    /// <summary>
    /// Overwritten by each new instance; SaleItemIndex calls refreshGrid through it after a delete
    /// or an edit.
    /// </summary>
    public static SaleIndex selfPage;

    public string search = "";

    protected int currentPage = 1;

    protected bool isFirstLoadGrid = true;

    protected IEnumerable<SaleModel> estateItems = new List<SaleModel>();

    public SaleIndex()
    {
        InitializeComponent();

        selfPage = this;

        Task.Run(() =>
            Dispatcher.Invoke(refreshGrid)
        );
    }

    public void refreshGrid()
    {
        SaleModel modeSale = new SaleModel();
        UserModel modeUser = new UserModel();
        EstateEnumItemModel modeEnumItem = new EstateEnumItemModel();

        // The aliased names are read into SaleIndexModel alongside every column of the sale table.
        List<string> selects = new()
        {
            modeSale.table + ".*",

            modeEnumItem.table + ".name as estate_type_estate_name",
            modeUser.table + ".full_name as by_user_full_name",
        };

        // An empty search adds no filter; any other text must equal a uuid exactly. The left joins
        // keep sales with no matching type or user, leaving those aliased columns null. Rows come
        // newest id first.
        var estateItems = modeSale.Query()
            .When(search != "", q =>
                {
                    q.Where("uuid", search);

                    return q;
                }
            )
            .OrderByDesc(modeSale.table + ".id")

            .LeftJoin(modeEnumItem.table, q => q.On(modeEnumItem.table + ".id", modeSale.table + ".type_estate_id"))
            .LeftJoin(modeUser.table, q => q.On(modeUser.table + ".id", modeSale.table + ".user_id"))

            .Select(selects)
            .Get<SaleIndexModel>();

        itemsGrid.ItemsSource = estateItems;
    }

    private void page_PageUpdated(object sender, FunctionEventArgs<int> e)
    {
        Task.Run(() =>
            Dispatcher.Invoke(refreshGrid)
        );
    }

    private void btn_new_click(object sender, RoutedEventArgs e)
    {
        if (PermissionHelper.canMessage("EstateSale.Create"))
            return;

        SaleForm form = new(initComponent: true);

        // Passed as the form's close callback so that a newly created sale can appear in the grid.
        form.callBackClose = refreshGrid;

        Dialog.Show(form);
    }

    private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
    {
        search = e.Info;

        Task.Run(() =>
            Dispatcher.Invoke(refreshGrid)
        );
    }

    private void btn_customer_list_click(object sender, RoutedEventArgs e)
    {
        if (PermissionHelper.canMessage("EstateSale.CustomerList"))
            return;

        SaleCustomerList form = new();

        Dialog.Show(form);
    }
}
