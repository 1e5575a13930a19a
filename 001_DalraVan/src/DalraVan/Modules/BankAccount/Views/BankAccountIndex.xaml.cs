/*
 * Lists bank accounts in itemsGrid with a title search, and opens FormBankAccount inside a
 * HandyControl dialog for adding and editing. Dialog.Show does not wait for the form, so the grid
 * refresh is handed to the form as callbackClose instead of following the call. Delete asks for
 * confirmation, then removes the row by id without looking for other records that use it.
 */
using DalraVan.Modules.Core.Classes;
using HandyControl.Controls;
using HandyControl.Data;
using Modules.BankAccount.Model;
using Modules.Login;
using SqlKata.Execution;
using System.Windows;
using System.Windows.Controls;
using MessageBox = HandyControl.Controls.MessageBox;

namespace DalraVan.Modules.BankAccount.Views;

public partial class BankAccountIndex : Page
{
    public string BankSearch = "";

    public BankAccountIndex()
    {
        InitializeComponent();
        refreshItemsGrid();
    }

    public void refreshItemsGrid()
    {
        // Same filter as the bank list: an empty BankSearch skips the LIKE clause, otherwise the
        // title must contain the text.
        this.itemsGrid.ItemsSource = new BankAccountModel().Query()
        .When(this.BankSearch != "", q => q.WhereLike("title", "%" + this.BankSearch + "%", true)).Get<BankAccountModel>();
    }

    private void btn_new_click(object sender, RoutedEventArgs e)
    {
        var window = new FormBankAccount();
        // This is set before the dialog is shown, so the form can refresh this grid after it
        // saves.
        window.callbackClose = this.refreshItemsGrid;
        Dialog.Show(window);
    }

    private void btn_item_del_click(object sender, RoutedEventArgs e)
    {
        var x = MessageBox.Show("آیا از حذف این حساب مطمئن هستید", "حذف حساب", MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (x != MessageBoxResult.Yes) return;

        var btn = (sender as Button);
        var item = (btn.DataContext as BankAccountModel);
        new BankAccountModel().Query().Where("id", item.id).Delete();
        refreshItemsGrid();
    }

    private void btn_item_edit_click(object sender, RoutedEventArgs e)
    {
        var btn = (sender as Button);
        var item = (btn.DataContext as BankAccountModel);

        var window = new FormBankAccount(item);
        window.callbackClose = this.refreshItemsGrid;
        Dialog.Show(window);
    }

    private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
    {
        this.BankSearch = e.Info;
        refreshItemsGrid();
    }
}
