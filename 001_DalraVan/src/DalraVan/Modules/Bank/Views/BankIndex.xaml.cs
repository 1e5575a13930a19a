/*
 * Lists bank records in itemsGrid and lets the user add, edit, delete and search them. Every
 * action ends by re-running the same query, so the grid is rebuilt from the database rather than
 * patched. Add and edit open FormBank modally and refresh once it closes. Delete first asks for
 * confirmation, then refuses while any check still refers to the bank.
 */
using DalraVan.Modules.Core.Classes;
using HandyControl.Controls;
using HandyControl.Data;
using Modules.Bank.Model;
using Modules.Check.Model;
using Modules.Login;
using SqlKata.Execution;
using System;
using System.Windows;
using System.Windows.Controls;
using MessageBox = HandyControl.Controls.MessageBox;

namespace DalraVan.Modules.Bank.Views;

public partial class BankIndex : Page, InterfaceHelpUrl
{
    string InterfaceHelpUrl.helpUrl { get; set; }

    /// <summary>
    /// An empty string means no filter; the search bar sets this value and then refreshes the grid.
    /// </summary>
    public string BankSearch = "";

    public BankIndex()
    {
        InitializeComponent();
        refreshItemsGrid();
    }

    public void refreshItemsGrid()
    {
        // When adds the LIKE clause only for a non-empty search and wraps the text in %, so it
        // matches anywhere in the title: "Mel" becomes "%Mel%".
        this.itemsGrid.ItemsSource = new BankModel().Query()
        .When(this.BankSearch != "", q => q.WhereLike("title", "%" + this.BankSearch + "%", true)).Get<BankModel>();
    }

    private void btn_new_click(object sender, RoutedEventArgs e)
    {
        var form = new FormBank();
        // ShowDialog blocks until the form closes, so the refresh below sees whatever the form
        // saved.
        form.ShowDialog();
        refreshItemsGrid();
    }

    private void btn_item_del_click(object sender, RoutedEventArgs e)
    {
        var x = MessageBox.Show("آیا از حذف این بانک مطمئن هستید", "حذف بانک", MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (x != MessageBoxResult.Yes) return;

        var btn = (sender as Button);
        var item = (btn.DataContext as BankModel);

        // Deletion is blocked while any check row has this bank_id.
        var hasInuse = new CheckModel().Query().Where("bank_id", item.id).Count<int>() > 0;
        if (hasInuse)
        {
            MessageBox.Show("شما در بخش چک ها از این بانک استفاده کرده اید");
        }
        else
        {
            item.delete();
            refreshItemsGrid();
        }

    }

    private void btn_item_edit_click(object sender, RoutedEventArgs e)
    {
        var btn = (sender as Button);
        var item = (btn.DataContext as BankModel);

        var form = new FormBank(item);
        form.ShowDialog();
        refreshItemsGrid();
    }

    private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
    {
        this.BankSearch = e.Info;
        refreshItemsGrid();
    }
}
