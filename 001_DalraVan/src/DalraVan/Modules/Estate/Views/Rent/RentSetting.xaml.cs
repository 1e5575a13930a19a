/*
 * Code-behind for a Border-based view that builds its XAML content in the constructor; the button
 * and account-selection handlers wired from the markup take no action.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.Accounting.Model;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Estate.Model.Rent;
using HandyControl.Controls;

namespace DalraVan.Modules.Estate.Views.Rent;

public partial class RentSetting : Border
{
    public RentSetting()
    {
        InitializeComponent();
    }
    
    private void Button_Click(object sender, RoutedEventArgs e)
    {
    }

    private void btn_new_account_click(object sender, RoutedEventArgs e)
    {
    }

    private void select_account_click(object sender, SelectionChangedEventArgs e)
    {
        
    }
}
