/*
 * Row buttons for the rent grid: each handler reads the clicked button's DataContext, takes its id
 * and loads the full RentModel with find. Delete and edit check the permission against that
 * record's user_id, and delete also asks for confirmation. Both then reload the list through
 * RentIndex.selfPage, so a RentIndex page must already exist.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Model.Rent;
using HandyControl.Controls;
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.Permission.Classes;


namespace DalraVan.Modules.Estate.Views.Rent.UserControls;


public partial class RentItemIndex : System.Windows.Controls.UserControl
{
    public RentItemIndex()
    {
        InitializeComponent();
    }


    private void btn_item_del_click(object sender, RoutedEventArgs e)
    {
        var button = sender as Button;
        // The row object is read as dynamic because only its id is needed; a DataContext without
        // id fails at runtime binding.
        dynamic data = button.DataContext;

        RentModel item = new RentModel().find<RentModel>(data.id);
        
        if(PermissionHelper.canMessage("EstateRent.Delete", item.user_id))
            return;

        var result = HandyControl.Controls.MessageBox.Show("آیا از حذف این اجاره مطمئن هستید", "حذف اجاره",
            MessageBoxButton.YesNo, MessageBoxImage.Question);

        // Only Yes continues; No or closing the box leaves the record untouched.
        if (result != MessageBoxResult.Yes)
            return;
        
        item?.delete();
        RentIndex.selfPage.refreshGrid();
    }

    private void btn_item_edit_click(object sender, RoutedEventArgs e)
    {
        var button = sender as Button;
        dynamic data = button.DataContext;
        
        RentModel item = new RentModel().find<RentModel>(data.id);
        
        if(PermissionHelper.canMessage("EstateRent.Edit", item.user_id))
            return;
        
        var rentEditForm = new RentForm(item, true);
        rentEditForm.callBackClose = () => RentIndex.selfPage.refreshGrid();
        Dialog.Show(rentEditForm);
    }

    private void btn_item_print_click(object sender, RoutedEventArgs e)
    {
        var button = sender as Button;
        dynamic data = button.DataContext;
        
        var item = new RentModel().find<RentModel>(data.id);
        // This form is never shown; it only fills its template from the record and prints it, with
        // no permission check.
        var rentForm = new RentForm(item);
        rentForm.setTemplateData();
        rentForm.print();
    }
}
