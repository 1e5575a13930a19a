/*
 * Shows the available social network variables in a grid, scaled by the stored window size, and
 * lets the user pick one. Picking a row passes it to callBackClose and closes the dialog.
 */
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Model.Sale;
using DalraVan.Modules.Setting.Model;
using HandyControl.Controls;
using HandyControl.Interactivity;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


using DalraVan.Modules.Core.Classes;

namespace DalraVan.Modules.Estate.Views.SocialNetwork;

public partial class SocialNetworkVarIndex : Border
{
    /// <summary>
    /// Must be set before a row's add button is clicked, because it is invoked without a null
    /// check.
    /// </summary>
    public Action<ListSocialNetworkVar> callBackClose;
    public SocialNetworkVarIndex()
    {
        InitializeComponent();
        setSizeWindow();

        itemsGrid.ItemsSource = SocialNetworkVars.getItems();
    }

    public void setSizeWindow()
    {
        // The setting defaults to "1", meaning no scaling; 1.5 would enlarge the content by half
        // in both directions.
        var size = double.Parse(SettingLocalModel.get("window_size", "1"));
        var scale = new ScaleTransform(size, size);
        ElSocialNetworkVarIndex.LayoutTransform = scale;
    }

    private void btn_add(object sender, RoutedEventArgs e)
    {
        var btn = sender as Button;
        var item = btn.DataContext as ListSocialNetworkVar;
        callBackClose.Invoke(item);
        ControlCommands.Close.Execute(this, this);
    }
}
