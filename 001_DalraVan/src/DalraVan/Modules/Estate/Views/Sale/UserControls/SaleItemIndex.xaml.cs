/*
 * Handles the delete, edit and print buttons inside one sale row. Each handler reads id from the
 * button's DataContext through dynamic binding and reloads the full SaleModel with find before
 * acting. Delete and edit pass the sale's user_id to the permission check and stop when it returns
 * true; delete also requires a Yes in a confirmation box. Both reload the list through
 * SaleIndex.selfPage.
 */
using DalraVan.Modules.Estate.Model.Sale;
using DalraVan.Modules.Permission.Classes;
using HandyControl.Controls;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Estate.Views.Sale.UserControls;

/// <summary>
/// Interaction logic for SaleItemIndex.xaml
/// </summary>
public partial class SaleItemIndex : UserControl
{
    public SaleItemIndex()
    {
        InitializeComponent();
    }

    private void btn_item_del_click(object sender, RoutedEventArgs e)
    {
        Button btn = sender as Button;
        dynamic data = btn.DataContext;
        SaleModel model = new SaleModel().find<SaleModel>(data.id);

        if (PermissionHelper.canMessage("EstateSale.Delete", model.user_id))
            return;


        var res = HandyControl.Controls.MessageBox.Show("آیا از حذف این فروش مطمئن هستید", "حذف فروش", MessageBoxButton.YesNo, MessageBoxImage.Question);

        if (res != MessageBoxResult.Yes)
            return;


        model.delete();

        SaleIndex.selfPage.refreshGrid();
    }

    private void btn_item_edit_click(object sender, RoutedEventArgs e)
    {
        Button btn = sender as Button;
        dynamic data = btn.DataContext;
        SaleModel model = new SaleModel().find<SaleModel>(data.id);

        if (PermissionHelper.canMessage("EstateSale.Edit", model.user_id))
            return;

        SaleForm form = new(model, initComponent: true);

        // The lambda reads selfPage when the callback runs, not when the form opens.
        form.callBackClose = () => SaleIndex.selfPage.refreshGrid();

        Dialog.Show(form);
    }

    private void btn_item_print_click(object sender, RoutedEventArgs e)
    {
        Button btn = sender as Button;
        dynamic data = btn.DataContext;
        var model = new SaleModel().find<SaleModel>(data.id);

        SaleForm form = new SaleForm(model, false);

        // Template data is set before print so the output reflects this sale; the form is printed
        // without ever being shown as a dialog.
        form.setTemplateData();

        form.print();
    }
}
