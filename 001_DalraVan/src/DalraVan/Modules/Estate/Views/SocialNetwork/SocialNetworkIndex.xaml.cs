/*
 * Lists social network templates newest first and keeps the grid in step with new, edited and
 * deleted rows. refreshItems reloads the whole grid. It is called on construction, after each form
 * dialog reports closing through its callback, and after a confirmed delete. Rows are identified
 * by the clicked button's DataContext.
 */
using DalraVan.Modules.Estate.Model.Estate;
using SqlKata.Execution;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Estate.Views.Sale;
using HandyControl.Controls;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Setting.Model;

namespace DalraVan.Modules.Estate.Views.SocialNetwork;
public partial class SocialNetworkIndex : Border
{
    public SocialNetworkIndex()
    {
        InitializeComponent();
        refreshItems();
    }

    private void btn_new_click(object sender, RoutedEventArgs e)
    {
        // Null opens the form for a new record.
        var dia = new SocialNetworkForm(null);
        dia.callbackClose = () =>
        {
            refreshItems();
        };
        Dialog.Show(dia);
    }

    protected void refreshItems()
    {
        itemsGrid.ItemsSource = new EstateSocialNetworkModel().Query()
            .OrderByDesc("id")
            .Get<EstateSocialNetworkModel>();
    }

    private void btn_item_del_click(object sender, RoutedEventArgs e)
    {
        var btn = (Button)sender;
        var dataContext = btn.DataContext as EstateSocialNetworkModel;

        // The prompt includes the row's name, and any answer other than Yes cancels without
        // touching the database.
        var res = HandyControl.Controls.MessageBox.Show("آیا از حذف این قالب مطمئن هستید  (" + dataContext.name + ")", "حذف قالب",
            MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (res != MessageBoxResult.Yes) return;

        // Deletion happens before the reload, so the removed row does not reappear.
        dataContext.delete();
        refreshItems();
    }


    private void btn_item_edit_click(object sender, RoutedEventArgs e)
    {
        var btn = (Button)sender;
        var dataContext = btn.DataContext as EstateSocialNetworkModel;
        var dia = new SocialNetworkForm(dataContext);

        dia.callbackClose = () =>
        {
            refreshItems();
        };
        Dialog.Show(dia);
    }
}
