/*
 * Shows a filterable list of income and expense entries, with a category tree, a bank-account
 * picker, a date range and a text search, and prints two reports from the rows shown in the grid.
 * The constructor loads categories and filters on a background task and then schedules the first
 * grid load. Two flags gate refreshes: isInit waits until the date pickers hold values, and
 * isSetFilter stops the filter-change handlers from reacting while setFilter is still filling the
 * controls. Category id, search text and control selections are kept on the page, and
 * refreshItemsGrid reads them to build one SqlKata query.
 */
using DalraVan.Modules.Accounting.Model;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.TreeView.ViewModel;
using DalraVan.Modules.Print.Model;
using DalraVan.Modules.Print.Views;
using DalraVan.Modules.Setting.Model;
using HandyControl.Controls;
using HandyControl.Data;
using Modules.BankAccount.Model;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Dialog = HandyControl.Controls.Dialog;
using MessageBox = HandyControl.Controls.MessageBox;

namespace DalraVan.Modules.Accounting.Views;

public partial class AccountingIndex : Page
{
    /// <summary>
    /// Free-text search applied as a LIKE on the name column; an empty string means no text filter.
    /// </summary>
    public string search = "";
    /// <summary>
    /// Id of the selected category node, read by refreshItemsGrid to scope the query to that
    /// category and its descendants.
    /// </summary>
    public int catSelectId = 0;
    /// <summary>
    /// Set once setFilter has finished; the date, type and search-type change handlers do nothing
    /// until then.
    /// </summary>
    public bool isSetFilter = false;
    /// <summary>
    /// Set on the UI thread only after both date pickers have a value, because refreshItemsGrid
    /// reads them and returns early while this is false.
    /// </summary>
    public bool isInit = false;

    public AccountingIndex()
    {
        InitializeComponent();
        // The database work runs off the UI thread, and each method marshals its control updates
        // through CoreHelper.ui.
        Task.Run(() =>
        {
            this.refreshCats();
            this.setFilter();
            CoreHelper.timer(500, this.refreshItemsGrid);
        });
    }

    protected void setFilter()
    {
        // The default range is one whole month: from the start of the current month to one second
        // before the next month starts, so the inclusive WhereBetween covers the last day up to
        // 23:59:59.
        var persionFirstDayOfMonth = Core.Carbon.persionFirstDayOfMonth();
        var persionLastDayOfMonth = persionFirstDayOfMonth.AddMonths(1).AddSeconds(-1);
        CoreHelper.ui(() =>
        {
            this.date_from.SelectedDate = persionFirstDayOfMonth.ToDateTime();
            this.date_to.SelectedDate = persionLastDayOfMonth.ToDateTime();
            this.isInit = true;
        });

        this.refreshAccount();

        this.isSetFilter = true;
    }

    /// <summary>
    /// Fills the account combo box with every bank account, with an unsaved placeholder at index 0
    /// meaning all accounts; refreshItemsGrid skips the account filter when index 0 is selected.
    /// </summary>
    protected void refreshAccount()
    {
        var items = new BankAccountModel().Query().Get<BankAccountModel>();
        items = items.Prepend(new BankAccountModel() { title = "همه حساب ها" });
        CoreHelper.ui(() =>
        {
            this.input_account.ItemsSource = items;
            this.input_account.SelectedIndex = 0;
        });
    }

    /// <summary>
    /// Builds the item query from the current filters, runs it on the UI thread, and updates the
    /// grid and the income and expense totals.
    /// </summary>
    public void refreshItemsGrid()
    {
        if (!this.isInit) return;
        // The category filter applies when there is no search text, or when the search type is not
        // the first option; searching with the first option searches across all categories.
        bool isFilterCat = this.search == "" || search_type.SelectedIndex != 0;
        var catIds = Array.Empty<string>();
        // If no stored category has catSelectId, such as the unsaved placeholder at the top of the
        // tree, the category filter is turned off.
        var catsFilter = new AccountingCatModel().Query().Where("id", this.catSelectId).Get<AccountingCatModel>();
        if (catsFilter.Count() != 0)
        {
            // findAllCatIdItems yields a comma-separated id list; empty entries are removed before
            // WhereIn, so "3,7," becomes 3 and 7.
            catIds = catsFilter.First().findAllCatIdItems(null).Split(',');
        }
        else
        {
            isFilterCat = false;
        }

        // Each When adds its clause only when its condition holds, and the query does not run
        // until Get in the UI callback.
        var items = new Modules.Accounting.Model.AccountingItemModel().Query().OrderByDesc("id")
            .WhereBetween("date", Carbon.convertObjectStr(this.date_from.SelectedDate, "yyyy-MM-dd HH:mm:ss"), Carbon.convertObjectStr(this.date_to.SelectedDate, "yyyy-MM-dd HH:mm:ss"))
            .When(this.input_account.SelectedIndex != 0, q =>
            {
                if (this.input_account.SelectedItem is BankAccountModel _item)
                {
                    q.Where("account_id", _item.id);
                }

                return q;
            })
            .When(this.account_type.SelectedIndex != 0, q =>
            {
                if (this.account_type.SelectedItem is ComboBoxItem _item)
                {
                    // The Tag of the selected type item is the stored type_accounting value that
                    // the query matches.
                    q.Where("type_accounting", _item.Tag.ToString());
                }

                return q;
            })
            .When(isFilterCat, q => q.WhereIn("cat_id", catIds.Where((val) => val != "")))
            .When(this.search != "", q =>
            {
                q.WhereLike("name", "%" + this.search + "%");
                return q;
            });

        CoreHelper.ui(() =>
        {
            // Totals come from the rows just loaded, split by type_accounting ("in" or "out"), and
            // are formatted with thousands separators and the configured currency.
            this.itemsGrid.ItemsSource = items.Clone().Get<Modules.Accounting.Model.AccountingItemModel>();
            var totalInAmount = this.itemsGrid.ItemsSource.Cast<Modules.Accounting.Model.AccountingItemModel>().Where(q => q.type_accounting == "in")
                .Sum((q) => q.final_amount);
            var totalOutAmount = this.itemsGrid.ItemsSource.Cast<Modules.Accounting.Model.AccountingItemModel>().Where(q => q.type_accounting == "out")
                .Sum((q) => q.final_amount);
            string currency = Modules.Setting.Model.SettingModel.getCurrency();
            this.label_in_final_amount.Content = (totalInAmount).ToString("N0") + " " + currency;
            this.label_out_final_amount.Content = (totalOutAmount).ToString("N0") + " " + currency;
        });
    }

    private void btn_new_outcome_click(object sender, RoutedEventArgs e)
    {
        // A new entry is preset to "out" so the form opens as an expense; the callback reloads the
        // grid and the category tree after the dialog closes.
        var model = new Modules.Accounting.Model.AccountingItemModel();
        model.type_accounting = "out";
        var form = new AccountingForm(model);
        form.callbackClose = () =>
        {
            CoreHelper.ui(() =>
            {
                this.refreshItemsGrid();
                this.refreshCats();
            });
        };
        Dialog.Show(form);
    }

    private void btn_new_income_click(object sender, RoutedEventArgs e)
    {
        // Same as the expense button, except the new entry is preset to "in".
        var model = new Modules.Accounting.Model.AccountingItemModel();
        model.type_accounting = "in";
        var form = new AccountingForm(model);
        form.callbackClose = () =>
        {
            CoreHelper.ui(() =>
            {
                this.refreshItemsGrid();
                this.refreshCats();
            });
        };
        Dialog.Show(form);
    }

    /// <summary>
    /// Asks for confirmation, then deletes the row whose button was clicked; the row model is the
    /// button's DataContext.
    /// </summary>
    private void btn_item_del_click(object sender, RoutedEventArgs e)
    {
        var ms = MessageBox.Show("آیا از حذف این دیتا مطمئن هستید", "حذف دیتا", MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (ms != MessageBoxResult.Yes) return;
        var _sender = (Button)sender;
        var _model = (Modules.Accounting.Model.AccountingItemModel)_sender.DataContext;
        _model.delete();
        CoreHelper.ui(this.refreshItemsGrid);
    }

    /// <summary>
    /// Edits the clicked row in place, and only the grid is reloaded afterwards.
    /// </summary>
    private void btn_item_edit_click(object sender, RoutedEventArgs e)
    {
        var _sender = (Button)sender;
        var _model = (Modules.Accounting.Model.AccountingItemModel)_sender.DataContext;
        var form = new AccountingForm(_model);
        form.callbackClose = () => CoreHelper.ui(this.refreshItemsGrid);
        Dialog.Show(form);
    }

    /// <summary>
    /// Stores the submitted text and reloads the grid; clearing the text restores the category
    /// filter.
    /// </summary>
    private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
    {
        this.search = e.Info;
        CoreHelper.ui(this.refreshItemsGrid);
    }

    /// <summary>
    /// Loads the top-level categories, puts an unsaved placeholder first, expands the tree and
    /// restores the selection. If no category was selected, the placeholder is selected and its id
    /// becomes catSelectId.
    /// </summary>
    public void refreshCats()
    {
        TreeViewCat model = new TreeViewCat();

        var items = new Modules.Accounting.Model.AccountingCatModel().Query()
            .WhereNull("parent_id").Get<AccountingCatModel>();
        items = items.Prepend(new Modules.Accounting.Model.AccountingCatModel() { name = "همه" });

        model.expandedAll(items);
        if (this.catSelectId != 0)
        {
            model.selectById(this.catSelectId, items);
        }
        else
        {
            if (items.Count() != 0)
            {
                items.First()._IsSelected = true;
                this.catSelectId = items.First().id;
            }
        }

        CoreHelper.ui(() => this.cat_items.ItemsSource = items);
    }

    /// <summary>
    /// NewValue can be null when the selection is cleared, for example when the tree's ItemsSource
    /// is replaced, and the handler ignores that case.
    /// </summary>
    private void select_cat_click(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        var model = (AccountingCatModel)e.NewValue;
        if (model == null) return;
        this.catSelectId = model.id;
        CoreHelper.ui(this.refreshItemsGrid);
    }

    /// <summary>
    /// Clears IsPopUp, which btn_cat_popup_click sets, before opening the edit form for that
    /// category.
    /// </summary>
    private void btn_cat_edit_click(object sender, RoutedEventArgs e)
    {
        Button _sender = (Button)sender;
        var _model = (AccountingCatModel)_sender.DataContext;
        _model.IsPopUp = false;
        var form = new AccountingCatForm(_model);
        form.callbackClose = () => CoreHelper.ui(this.refreshCats);
        Dialog.Show(form);
    }

    /// <summary>
    /// Deletion is refused while the category has subcategories in items. Otherwise, if parents()
    /// returns entries, their count is shown and a second confirmation is asked before deleting.
    /// </summary>
    private void btn_cat_del_click(object sender, RoutedEventArgs e)
    {
        var _sender = (Button)sender;
        var _model = (AccountingCatModel)_sender.DataContext;
        MessageBoxResult _ms1 = MessageBox.Show("آیا از حذف این دسته بندی مطمئن هستید", "حذف دسته بندی",
            MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (_ms1 != MessageBoxResult.Yes) return;

        int countItems = _model.items.Count();
        if (countItems != 0)
        {
            MessageBoxResult _ms2 = MessageBox.Show("شما چند تا زیر دسته  دارید لطفا اول زیر دسته های خود را حذف کنید",
                "اخطار حذف دسته بندی", MessageBoxButton.OK, MessageBoxImage.Question);
        }
        else
        {
            int countItemsInCat = _model.parents().Count();
            if (countItemsInCat != 0)
            {
                MessageBoxResult _ms2 = MessageBox.Show(
                    $"شما در این دسته بندی {countItemsInCat} هزینه ثبت کرده اید و قابل بازیابی نیستن", "اخطار حذف دسته بندی",
                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (_ms2 != MessageBoxResult.Yes) return;
            }

            // Resetting the id makes refreshCats select the first node instead of trying to select
            // the deleted category.
            this.catSelectId = 0;
            _model.delete();
            CoreHelper.ui(this.refreshCats);
        }
    }

    private void search_type_change(object sender, SelectionChangedEventArgs e)
    {
        if (!isSetFilter) return;
        CoreHelper.ui(this.refreshItemsGrid);
    }

    private void account_type_chage(object sender, SelectionChangedEventArgs e)
    {
        if (!isSetFilter) return;
        CoreHelper.ui(this.refreshItemsGrid);
    }


    /// <summary>
    /// Unlike the other filter handlers this one has no isSetFilter check, and it relies on the
    /// isInit check inside refreshItemsGrid.
    /// </summary>
    private void account_change(object sender, SelectionChangedEventArgs e)
    {
        CoreHelper.ui(this.refreshItemsGrid);
    }

    /// <summary>
    /// A null model makes the form create a new category; the tree is reloaded when it closes.
    /// </summary>
    private void btn_new_cat(object sender, RoutedEventArgs e)
    {
        var form = new AccountingCatForm(null);
        form.callbackClose = () => this.refreshCats();
        Dialog.Show(form);
    }

    private void btn_cat_popup_click(object sender, RoutedEventArgs e)
    {
        var _sender = (Button)sender;
        var _model = (AccountingCatModel)_sender.DataContext;
        _model.IsPopUp = true;
    }

    private void filter_date_change(object sender, SelectionChangedEventArgs e)
    {
        if (!isSetFilter) return;
        CoreHelper.ui(this.refreshItemsGrid);
    }

    /// <summary>
    /// Prints the rows currently in the grid, so the report follows the active filters. Rows are
    /// numbered from 1, and the summary lists the overall sum, expenses, income and the balance of
    /// income minus expenses. For example, income 500 and expense 200 print 700, 200, 500 and 300.
    /// </summary>
    private void btn_print(object sender, RoutedEventArgs e)
    {
        var items = this.itemsGrid.ItemsSource.Cast<AccountingItemModel>().ToList();
        var currency = SettingModel.getCurrency();

        var print = new PrintReport("گزارش هزینه ها و درآمد ها", this.printSubTitle());
        print
            .column("ردیف", 40, TextAlignment.Center)
            .column("نوع(هزینه / درآمد)", 95, TextAlignment.Center)
            .column("نام هزینه", 130, TextAlignment.Center)
            .column("شرح", 150, TextAlignment.Center)
            .column("تعداد", 50, TextAlignment.Center)
            .column("مبلغ [" + currency + "]", 105, TextAlignment.Center)
            .column("مبلغ کل [" + currency + "]", 105, TextAlignment.Center)
            .column("تاریخ", 90, TextAlignment.Center);
        var index = 0;
        foreach (var item in items)
        {
            index++;
            print.row([
                index.ToString(),
                item.type_accounting_title,
                item.name,
                item.description,
                item.qty.ToString(),
                item.amount.ToString("N0"),
                item.final_amount.ToString("N0"),
                item.date_format
            ]);
        }

        var totalFinalAmount = items.Sum(q => q.final_amount);
        var totalInFinalAmount = items.Where(q => q.type_accounting == "in").Sum(q => q.final_amount);
        var totalOutFinalAmount = items.Where(q => q.type_accounting == "out").Sum(q => q.final_amount);
        print
            .space()
            .summary("جمع کل", $"{totalFinalAmount.ToString("N0")}\u00a0{currency}")
            .summary("جمع هزینه ها", $"{totalOutFinalAmount.ToString("N0")}\u00a0{currency}")
            .summary("جمع درآمد ها", $"{totalInFinalAmount.ToString("N0")}\u00a0{currency}")
            .summary("باقیمانده", $"{(totalInFinalAmount - totalOutFinalAmount).ToString("N0")}\u00a0{currency}");

        PrintPreview.show(print);
    }

    /// <summary>
    /// Groups the grid rows by PersianYearMonth in ascending key order and prints one line per
    /// month with income, expense and their difference. A manually built total row flagged
    /// isSummary follows a spacer, with a blank index cell.
    /// </summary>
    private void btn_print_month(object sender, RoutedEventArgs e)
    {
        var items = this.itemsGrid.ItemsSource.Cast<AccountingItemModel>().ToList();
        var currency = SettingModel.getCurrency();

        var print = new PrintReport("گزارش ماهانه هزینه ها و درآمد ها", this.printSubTitle());
        print
            .column("ردیف", 40, TextAlignment.Center)
            .column("تاریخ", 0, TextAlignment.Center)
            .column("جمع درآمدها [" + currency + "]", 0, TextAlignment.Center)
            .column("جمع هزینه ها [" + currency + "]", 0, TextAlignment.Center)
            .column("باقیمانده", 0, TextAlignment.Center);
        var index = 0;
        var grouped = items
            .GroupBy(t => t.PersianYearMonth)
            .OrderBy(g => g.Key);

        foreach (var month in grouped)
        {
            index++;
            var monthInFinalAmount = month.Where(q => q.type_accounting == "in").Sum(q => q.final_amount);
            var monthOutFinalAmount = month.Where(q => q.type_accounting == "out").Sum(q => q.final_amount);

            print.row([
                index.ToString(),
                month.Key,
                monthInFinalAmount.ToString("N0"),
                monthOutFinalAmount.ToString("N0"),
                (monthInFinalAmount - monthOutFinalAmount).ToString("N0"),
            ]);
        }

        var totalInFinalAmount = items.Where(q => q.type_accounting == "in").Sum(q => q.final_amount);
        var totalOutFinalAmount = items.Where(q => q.type_accounting == "out").Sum(q => q.final_amount);
        var row = new PrintRow([
            "",
            "جمع کل",
            totalInFinalAmount.ToString("N0"),
            totalOutFinalAmount.ToString("N0"),
            (totalInFinalAmount - totalOutFinalAmount).ToString("N0"),
        ]);
        row.isSummary = true;

        print.space();
        print.rows.Add(row);
        PrintPreview.show(print);
    }

    /// <summary>
    /// Builds the report subtitle from the selected account, category and date range; a missing
    /// account or category gives an empty name. Both date pickers must hold a value, or .Value
    /// throws, and setFilter ensures they do.
    /// </summary>
    protected string printSubTitle()
    {
        var account = input_account.SelectedItem as BankAccountModel;
        var cat = cat_items.SelectedItem as AccountingCatModel;

        var fromDate = Carbon.convertToPersionFormat(date_from.SelectedDate.Value, "dd-MM-yyyy");
        var toDate = Carbon.convertToPersionFormat(date_to.SelectedDate!.Value, "dd-MM-yyyy");
        var accountTitle = account == null ? "" : account.title;
        var catName = cat == null ? "" : cat.name;
        return $"{accountTitle} | دسته بندی: {catName} | گزارش از تاریخ: {fromDate} تا {toDate}";
    }
}
