/*
 * Shows sale customers newest first in a grid and reloads it after searches and after dialogs
 * opened from a row close. refreshGrid is the single loader: it reads search, builds the query and
 * replaces the grid's ItemsSource. The edit and view buttons take the row's model from the clicked
 * button's DataContext.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Model.Sale;
using HandyControl.Controls;
using HandyControl.Data;
using SqlKata.Execution;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Estate.Views.Sale;
public partial class SaleCustomerList : Border
{
    /// <summary>
    /// Empty means no filter; otherwise the text is matched as a substring.
    /// </summary>
    public string search = "";
    
    public SaleCustomerList()
    {
        InitializeComponent();
        CoreHelper.taskUi(refreshGrid);
    }


    protected void refreshGrid()
    {
        var list = new SaleCustomerModel().Query().OrderByDesc("id")
             .When(search != "", (q) => q
                .Where((q) =>
                {
                    q.OrWhereLike("full_name", "%" + search + "%");
                    q.OrWhereLike("national_code", "%" + search + "%");
                    q.OrWhereLike("mobile", "%" + search + "%");
                    return q;
                })
            )
            .Get<SaleCustomerModel>();

        itemsGrid.ItemsSource = list;
    }

    private void btn_item_edit_click(object sender, RoutedEventArgs e)
    {
        var btn = sender as Button;
        var item = btn.DataContext as SaleCustomerModel;

        // With canSave true, the form persists the customer itself, and the callback then reloads
        // the grid.
        var dialog = new SaleCustomerForm(item,true);
        dialog.callbackClose = (SaleCustomerForm  data) =>  refreshGrid();
        Dialog.Show(dialog);
    }

    private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
    {
        search = e.Info;
        CoreHelper.taskUi(refreshGrid);
    }

    private void btn_view_rent_click(object sender, RoutedEventArgs e)
    {
        var btn = sender as Button;
        var item = btn.DataContext as SaleCustomerModel;
        // The dialog opens only when the customer has a sale; otherwise the click does nothing.
        var rent = item.sale();
        if (rent != null)
        {
            Dialog.Show(new SaleForm(rent,true) { callBackClose = refreshGrid });
        }
    }
}
