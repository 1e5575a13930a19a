/*
 * Lists contract records in a grid, filtered by a name search and a status combo, and shows
 * creditor, debtor and balance totals beneath it. The grid is filled only by refreshItemsGrid,
 * which reads the shared search field and the current status selection. The totals come from
 * showDataBottom, which queries the whole table and ignores both filters. Child dialogs get
 * callbacks that refresh the grid or totals when they close, and printing turns whatever rows the
 * grid currently holds into HTML table rows.
 */
using DalraVan.Modules.PeymanKari.Model;
using DalraVan.Modules.Setting.Model;
using HandyControl.Controls;
using HandyControl.Data;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SqlKata.Execution;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Views;

namespace DalraVan.Modules.PeymanKari.Views
{
    /// <summary>
    /// Interaction logic for PaymanKariIndex.xaml
    /// </summary>
    public partial class PaymanKariIndex : Page
    {
        /// <summary>
        /// Name filter text set by the search bar; an empty string turns the name condition off in
        /// refreshItemsGrid.
        /// </summary>
        public string search = "";
        public PaymanKariIndex()
        {
            InitializeComponent();
            refreshItemsGrid();
            showDataBottom();
        }

        /// <summary>
        /// Re-queries the table newest first (by id descending) and replaces the grid's
        /// ItemsSource, so the grid always shows a fresh result rather than an edited list.
        /// </summary>
        public void refreshItemsGrid()
        {
            // The true argument to WhereLike makes SqlKata match case-sensitively; the search text
            // is wrapped in % so it matches anywhere in the name.
            itemsGrid.ItemsSource = new PaymanKariModel()
                .Query()
                .OrderByDesc("id")
                .When(search != "", q => { q.WhereLike("name", "%"+ search + "%", true); return q; })
                .When(true, q =>
                {
                    // When(true, ...) always runs, so the status filter is read from the combo on
                    // every refresh.
                    var selectedItem = (ComboBoxItem)input_status.SelectedItem;
                    // A Tag of "-1" stands for all statuses and adds no condition; a null
                    // selection also leaves the query unfiltered.
                    if (selectedItem != null && selectedItem.Tag.ToString() != "-1")
                    {
                        q.Where("status", selectedItem.Tag.ToString());
                    }

                    return q;

                })
                .Get<PaymanKariModel>();
        }

        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            var dialog = new PaymanKariForm();
            // Passing refreshItemsGrid means a newly saved record appears in the grid once the
            // form closes.
            dialog.callbackClose = refreshItemsGrid;
            Dialog.Show(dialog);
        }
        private void btn_new_cat_click(object sender, RoutedEventArgs e)
        {
            var dialog = new PaymanKariCatIndex();
            Dialog.Show(dialog);
        }

        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            var result = HandyControl.Controls.MessageBox.Show("آیا از حذف این پروژه مطمئن هستید", "حذف پروژه", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes) return;

            var btn = (Button)sender;
            // The clicked button sits in a grid row, so its DataContext is that row's record.
            var paymanKari = (PaymanKariModel)btn.DataContext;
            paymanKari.delete();
            refreshItemsGrid();
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var _currentPaymanKari = (PaymanKariModel)btn.DataContext;
            var dialog = new PaymanKariForm(_currentPaymanKari);
            dialog.DataContext = _currentPaymanKari;
            dialog.callbackClose = refreshItemsGrid;
            Dialog.Show(dialog);
        }
        private void btn_item_view_click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var _currentPaymanKari = (PaymanKariModel)btn.DataContext;
            var dialog = new PaymanKariItemIndex(_currentPaymanKari);
            // Setting ItemsSource to null and back makes the grid redraw the same objects without
            // querying again, then the totals are recomputed because the item dialog can change
            // amounts.
            dialog.callbackClose = () => {
                var data = itemsGrid.ItemsSource;
                itemsGrid.ItemsSource = null;
                itemsGrid.ItemsSource = data;
                showDataBottom();
            };
            Dialog.Show(dialog);
        }
        /// <summary>
        /// Sums amount over every record with status 1 as creditor and status 2 as debtor,
        /// regardless of the current search or filter. Example: creditor 500, debtor 800 gives
        /// balance -300, so the final label reads 300, the currency, then the debtor wording.
        /// </summary>
        private void showDataBottom()
        {
            double creditor = new PaymanKariModel().Query()
                .Where("status", 1)
                .Sum<double>("amount");

            double debtor = new PaymanKariModel().Query()
                .Where("status", 2)
                .Sum<double>("amount");

            double balance = creditor - debtor; // تراز حساب

            string currency = SettingModel.getCurrency();

            label_creditor.Content = creditor.ToString("N0") + " " + currency;
            label_debtor.Content = debtor.ToString("N0") + " " + currency;

            // Math.Abs drops the sign because the direction is shown by the word appended below;
            // unlike the two labels above, this value has no N0 formatting.
            label_status_final.Content =
                Math.Abs(balance).ToString() + " " + currency + " ";

            // تشخیص وضعیت
            if (balance == 0)
            {
                // تسویه شده
                label_status_final.Content += "تسویه شده";
            }
            else if (balance > 0)
            {
                // بستانکاری
                label_status_final.Content += "بستانکار";
            }
            else
            {
                // بدهکاری
                label_status_final.Content += "بدهکار";
            }

        }
        private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
        {
            search = e.Info;
            refreshItemsGrid();
        }

        private void search_status_change(object sender, SelectionChangedEventArgs e)
        {
            var input = (HandyControl.Controls.ComboBox)sender;
            // SelectionChanged can fire while InitializeComponent is still building the page,
            // before itemsGrid exists, so refreshing then would fail.
            if (input.SelectedItem == null || itemsGrid == null) return;
            refreshItemsGrid();
        }

        private void btn_print_click(object sender, RoutedEventArgs e)
        {
            var print = new PrintHtml(@"Modules\PeymanKari\Print\list.html", "file");
            print.pageTitle = "گزارش لیست پیمانکاری";
            print.pageSubTitle = "";
            // Row numbers start at 1 and follow the grid's current order and filter.
            int index = 0;

            foreach (PaymanKariModel item in itemsGrid.ItemsSource)
            {
                index++;
              
                print.rowDataTable += "<tr>"
                    + string.Format("<td>{0}</td>", index)
                    + "<td>" + item.name + "</td>"
                    + "<td>" + item.dic + "</td>"
                    + "<td>" + item.mobile + "</td>"
                    + "<td>" + item.status_label + "</td>"
                    + "</tr>";
            }
            // With an empty grid the loop never appends, so the row HTML may still be null; it is
            // set to an empty string before rendering.
            print.rowDataTable = print.rowDataTable ?? "";
            print.vars.Add("currency",SettingModel.getCurrency());
            print.render(true);

            Dialog.Show(print);
        }
    }
}
