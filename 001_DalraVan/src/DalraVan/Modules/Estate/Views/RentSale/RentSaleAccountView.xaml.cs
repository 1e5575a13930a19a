/*
 * Lists accounting items that belong to one owner, identified by the morphId and morphType pair,
 * loading them once at construction. Rows can be deleted after a confirmation or edited in
 * AccountingForm, and both paths reload the grid afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Accounting;
using DalraVan.Modules.Accounting.Model;
using DalraVan.Modules.Core.Classes;
using HandyControl.Controls;
using SqlKata.Execution;

namespace DalraVan.Modules.Estate.Views.RentSale;

public partial class RentSaleAccountView : Border
{
    public int morphId;
    public string morphType;
    public RentSaleAccountView(int _morphId,string _morphType)
    {
        InitializeComponent();
        morphId = _morphId;
        morphType = _morphType;
        refreshGrid();
    }
    
    public void refreshGrid()
    {
        // Both columns must match: with morphId 5, only rows whose morph_id is 5 and whose
        // morph_type equals morphType are listed.
        itemsGrid.ItemsSource = new AccountingItemModel()
            .Query()
            .Where("morph_id", morphId)
            .Where("morph_type", morphType)
            .Get<AccountingItemModel>();
    }
    private void btn_item_del_click(object sender, RoutedEventArgs e)
    {
        var result = HandyControl.Controls.MessageBox.Show("آیا از حذف این دیتا مطمئن هستید", "حذف دیتا",
            MessageBoxButton.YesNo, MessageBoxImage.Question);

        // The row is read only after the user confirms, so declining changes nothing.
        if (result != MessageBoxResult.Yes)
            return;
        
        var clickedBtn = (Button)sender;
        var data = (AccountingItemModel)clickedBtn.DataContext;
        data.delete();
        CoreHelper.ui(refreshGrid);

    }

    private void btn_item_edit_click(object sender, RoutedEventArgs e)
    {
        var clickedBtn = (Button)sender;
        var data = (AccountingItemModel)clickedBtn.DataContext;

        var accountingForm = new AccountingForm(data);
        // The grid reloads when the form invokes this callback, so edits saved in the dialog
        // appear in the list.
        accountingForm.callbackClose = () => CoreHelper.ui(refreshGrid);
        Dialog.Show(accountingForm);

    }
}
