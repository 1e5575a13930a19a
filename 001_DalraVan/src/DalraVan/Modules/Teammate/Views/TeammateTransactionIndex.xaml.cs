/*
 * Shows the current user's teammate incomes and payments merged into one grid. The grid can be
 * filtered by teammate, transaction type, date range and a text search, and it shows running
 * totals and offers three printed reports. The constructor fills the teammate list, sets the
 * default date range and then loads the grid. Every later filter change, search, edit or delete
 * calls refreshItemsGrid, which reloads both tables from the database, binds the merged list and
 * updates the labels. The print handlers read that bound list back through gridItems, so each
 * report holds exactly the rows last shown. All balances are income minus payments, formatted by
 * balanceTitle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DalraVan.Modules.HandyCenter.Controls;
using DalraVan.Modules.Core;
using DalraVan.Modules.Print.Model;
using DalraVan.Modules.Print.Views;
using DalraVan.Modules.Setting.Model;
using DalraVan.Modules.TeammatePayment.Views;
using DalraVan.Modules.TeammateIncome.Views;
using Modules.TeammatePayment.Model;
using Modules.Login;
using HandyControl.Controls;
using HandyControl.Data;
using Modules.TeammateIncome.Model;
using Modules.Teammate.Model;
using MessageBox = HandyControl.Controls.MessageBox;

namespace DalraVan.Modules.Teammate.Views
{
    /// <summary>
    /// Interaction logic for TeammateTransactionIndex.xaml
    /// </summary>
    public partial class TeammateTransactionIndex : Page
    {
        /// <summary>
        /// Text typed into the search bar. An empty string means no text filtering; it is set only
        /// by SearchBar_OnSearchStarted.
        /// </summary>
        public string search = "";
        /// <summary>
        /// Stays false until setFilter has filled the date pickers, so refreshItemsGrid ignores any
        /// calls made before a date range exists.
        /// </summary>
        public bool isSetFilter = false;
        
        /// <summary>
        /// The order matters: the teammate list and the date range must be in place before
        /// refreshItemsGrid reads them, and setFilter must run first to lift the isSetFilter guard.
        /// </summary>
        public TeammateTransactionIndex()
        {
            InitializeComponent();
            getTeammateList();
            setFilter();
            refreshItemsGrid();
        }

        
        protected void setFilter()
        {
            // The end of the range is one second before the next month starts. For example, a
            // month starting at 00:00:00 on day 1 ends at 23:59:59 on its last day, so the whole
            // last day is included in WhereBetween.
            var monthStart = Carbon.persionFirstDayOfMonth();
            var monthEnd = monthStart.AddMonths(1).AddSeconds(-1);

            date_from.SelectedDate = monthStart.ToDateTime();
            date_to.SelectedDate = monthEnd.ToDateTime();

            // Set only after both dates are assigned, so any refresh triggered while the pickers
            // change does nothing and the constructor's own call does the first load.
            this.isSetFilter = true;
        }
        
        protected void getTeammateList()
        {
            // Teammates come newest id first. A placeholder with id 0 is put at the top as the "no
            // teammate filter" choice, which selectedTeammate turns into null.
            var q = new TeammateModel().Query()
                .OrderByDesc("id")
                .Get<TeammateModel>()
                .Prepend(new TeammateModel() { full_name = "همه کارمندان" });

            teammate_list.ItemsSource = q;
        }

        protected TeammateModel selectedTeammate()
        {
            var selected = teammate_list.SelectedItem as TeammateModel;

            // Both "nothing selected" and the id-0 placeholder give null, which the queries read
            // as "all teammates".
            return selected != null && selected.id != 0 ? selected : null;
        }
        
        protected string selectedType()
        {
            var selected = transaction_type.SelectedItem as ComboBoxItem;

            // "0" is returned when no type is chosen. Any value other than "in" or "out" loads
            // both incomes and payments.
            return selected == null ? "0" : selected.Tag.ToString();
        }
        
        /// <summary>
        /// Rebuilds the grid: it loads incomes and/or payments in the date range for the logged-in
        /// user, maps both into TeammateTransactionRow, applies the search text, sorts, binds the
        /// result and recomputes the three total labels.
        /// </summary>
        public void refreshItemsGrid()
        {
            if (!this.isSetFilter) return;

            var teammate = selectedTeammate();
            var type = selectedType();

            // Both dates are formatted as "yyyy-MM-dd HH:mm:ss" strings for the between filters on
            // income_date and payment_date.
            string dateFrom = Carbon.convertObjectStr(date_from.SelectedDate, "yyyy-MM-dd HH:mm:ss");
            string dateTo = Carbon.convertObjectStr(date_to.SelectedDate, "yyyy-MM-dd HH:mm:ss");
            
            // All teammates are loaded once per refresh into an id-to-name map. A row whose
            // teammate_id is missing from it gets an empty name.
            var teammates = new TeammateModel().Query()
                .Get<TeammateModel>()
                .ToDictionary(q => q.id, q => q.full_name);

            var items = new List<TeammateTransactionRow>();

            // When type is "in", only incomes are loaded; when it is "out", only payments; any
            // other value loads both.
            if (type != "out")
            {
                var incomes = new TeammateIncomeModel().Query()
                    .Where("user_id", Auth.userId)
                    .WhereBetween("income_date", dateFrom, dateTo)
                    .When(teammate != null, q => q.Where("teammate_id", teammate.id))
                    .Get<TeammateIncomeModel>();

                // Each row keeps its model in source, so the edit and delete handlers can reach
                // the right form or delete call. Only income rows set percent.
                items.AddRange(incomes.Select(item => new TeammateTransactionRow
                {
                    id          = item.id,
                    type        = "in",
                    teammate_id = item.teammate_id,
                    teammate_name = teammates.TryGetValue(item.teammate_id, out var n) ? n : "",
                    title       = item.income_type_label,
                    percent     = item.percent,
                    amount      = item.amount,
                    date        = item.income_date,
                    description = item.description,
                    source      = item
                }));
            }
            
            // Payment rows use account_title as their title and leave percent unset, which the
            // full print shows as blank.
            if (type != "in")
            {
                var payments = new TeammatePaymentModel().Query()
                    .Where("user_id", Auth.userId)
                    .WhereBetween("payment_date", dateFrom, dateTo)
                    .When(teammate != null, q => q.Where("teammate_id", teammate.id))
                    .Get<TeammatePaymentModel>();

                items.AddRange(payments.Select(item => new TeammateTransactionRow
                {
                    id          = item.id,
                    type        = "out",
                    teammate_id = item.teammate_id,
                    teammate_name = teammates.TryGetValue(item.teammate_id, out var n) ? n : "",
                    title       = item.account_title,
                    amount      = item.amount,
                    date        = item.payment_date,
                    description = item.description,
                    source      = item
                }));
            }
            
            // Matching is a plain Contains on name, description, title and the amount's default
            // ToString. The amount is not compared in the N0 grouped form shown in the labels, so
            // "1,000" does not match an amount of 1000, but "1000" does.
            if (search != "")
            {
                items = items.Where(q =>
                    (q.teammate_name ?? "").Contains(search) ||
                    (q.description   ?? "").Contains(search) ||
                    (q.title         ?? "").Contains(search) ||
                    q.amount.ToString().Contains(search)
                ).ToList();
            }

            // Newest date first; rows sharing a date are ordered by id descending whatever their
            // type.
            items = items.OrderByDescending(q => q.date).ThenByDescending(q => q.id).ToList();
            this.itemsGrid.ItemsSource = items;

            // موجودی جاری کارکنان
            double incomeAmount = items.Where(q => q.type == "in").Sum(q => q.amount);
            // The totals cover only the filtered and searched rows now in the grid, not the whole
            // date range.
            double paymentAmount = items.Where(q => q.type == "out").Sum(q => q.amount);
            string currency = SettingModel.getCurrency();
            
            // جمع کارکرد کارکنان
            label_in_amount.Content = incomeAmount.ToString("N0") + " " + currency;

            // جمع پرداختی کارکنان
            label_out_amount.Content = paymentAmount.ToString("N0") + " " + currency;

            // موجودی حساب کاری کارکنان
            label_balance.Content = balanceTitle(incomeAmount - paymentAmount, currency);
        }

        /// <summary>
        /// Returns the list bound by the last refresh, or an empty list if nothing is bound, so
        /// printing never works on a null list.
        /// </summary>
        protected List<TeammateTransactionRow> gridItems()
        {
            return this.itemsGrid.ItemsSource as List<TeammateTransactionRow> ?? new List<TeammateTransactionRow>();
        }

        /// <summary>
        /// Opens an empty income form. Closing it reloads the grid so a new record shows up under
        /// the current filters.
        /// </summary>
        private void btn_new_income_click(object sender, RoutedEventArgs e)
        {
            var form = new FormTeammateIncome(null);
            form.callbackClose = () => refreshItemsGrid();
            Dialog.Show(form);
        }

        // ثبت پرداخت به کارمند از لیست تراکنش‌های کارمندان
        private void btn_new_payment_click(object sender, RoutedEventArgs e)
        {
            var form = new FormTeammatePayment(null);
            form.callbackClose = () => refreshItemsGrid();
            Dialog.Show(form);
        }

        // ویرایش تراکنش (کارکرد یا پرداخت) — فرم متناظر بر اساس نوع آیتم
        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext is the grid row, and the form opened depends on the
            // row's source model type.
            var row = (TeammateTransactionRow)((Button)sender).DataContext;

            if (row.source is TeammateIncomeModel income)
            {
                var form = new FormTeammateIncome(income);
                form.callbackClose = () => refreshItemsGrid();
                Dialog.Show(form);
            }
            else if (row.source is TeammatePaymentModel payment)
            {
                var form = new FormTeammatePayment(payment);
                form.callbackClose = () => refreshItemsGrid();
                Dialog.Show(form);
            }
        }

        // حذف تراکنش (کارکرد یا پرداخت)
        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            var row = (TeammateTransactionRow)((Button)sender).DataContext;

            // The confirmation text uses the row's type_title, so incomes and payments are each
            // named correctly.
            var result = MessageBox.Show("آیا از حذف این " + row.type_title + " مطمئن هستید", "حذف " + row.type_title, MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result != MessageBoxResult.Yes) return;

            // The delete goes through the original model kept in source, then the grid is reloaded
            // instead of the row being removed by hand.
            if (row.source is TeammateIncomeModel income)
                income.delete();
            else if (row.source is TeammatePaymentModel payment)
                payment.delete();

            refreshItemsGrid();
        }

        private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
        {
            // A null search is stored as an empty string, which turns text filtering off.
            search = e.Info ?? "";
            this.refreshItemsGrid();
        }
        
        private void filter_change(object sender, SelectionChangedEventArgs e)
        {
            this.refreshItemsGrid();
        }
        
        private void filter_date_change(object sender, SelectionChangedEventArgs e)
        {
            this.refreshItemsGrid();
        }
        
        // چاپ خلاصه کل کارکرد و پرداختی کارکنان
        private void btn_print(object sender, RoutedEventArgs e)
        {
            var items = gridItems();
            string currency = SettingModel.getCurrency();
            // The subtitle records the teammate, type and date range in effect, matching the rows
            // taken from the grid.
            var report = new PrintReport("گزارش کارکرد و پرداختی کارکنان", printSubTitle());

            report
                .column("ردیف", 40, TextAlignment.Center)
                .column("نوع", 70, TextAlignment.Center)
                .column("کارمند", 120, TextAlignment.Center)
                .column("بابت / حساب", 100, TextAlignment.Center)
                .column("درصد", 50, TextAlignment.Center)
                .column("مبلغ [" + currency + "]", 105, TextAlignment.Center)
                .column("تاریخ", 85, TextAlignment.Center)
                .column("توضیحات", 150, TextAlignment.Center);

            // Row numbers start at 1 and follow the grid's order: date descending, then id
            // descending.
            int i = 0;
            foreach (var item in items)
            {
                i++;
                report.row(
                    i.ToString(),
                    item.type_title,
                    item.teammate_name,
                    item.title,
                    item.percent?.ToString() ?? "",
                    item.amount.ToString("N0"),
                    item.date_format,
                    item.description
                );
            }

            double incomeAmount = items.Where(q => q.type == "in").Sum(q => q.amount);
            double paymentAmount = items.Where(q => q.type == "out").Sum(q => q.amount);

            // A non-breaking space joins each amount to its currency, so a line break cannot split
            // them.
            report
                .summary("جمع کارکرد", incomeAmount.ToString("N0") + "\u00A0" + currency)
                .summary("جمع پرداختی", paymentAmount.ToString("N0") + "\u00A0" + currency)
                .summary("مانده", balanceTitle(incomeAmount - paymentAmount, currency));

            PrintPreview.show(report);
        }

        // چاپ سند خلاصه کارکرد و پرداختی کارکنان به صورت ماهانه
        private void btn_print_month(object sender, RoutedEventArgs e)
        {
            var items = gridItems();
            string currency = SettingModel.getCurrency();

            var report = new PrintReport("گزارش ماهانه کارکرد و پرداختی کارکنان", printSubTitle());

            report
                .column("ردیف", 40, TextAlignment.Center)
                .column("ماه", 0, TextAlignment.Center)
                .column("جمع کارکرد [" + currency + "]", 0, TextAlignment.Center)
                .column("جمع پرداختی [" + currency + "]", 0, TextAlignment.Center)
                .column("مانده", 0, TextAlignment.Center);

            int i = 0;
            // Rows are grouped by their Persian year-month key, with groups ordered ascending by
            // that key. Each group's balance is formatted without currency because the column
            // headers already carry it.
            foreach (var group in items.GroupBy(t => t.PersianYearMonth).OrderBy(g => g.Key))
            {
                i++;
                
                double groupIncome = group.Where(q => q.type == "in").Sum(q => q.amount);
                double groupPayment = group.Where(q => q.type == "out").Sum(q => q.amount);
                
                report.row(i.ToString(), group.Key, groupIncome.ToString("N0"), groupPayment.ToString("N0"), balanceTitle(groupIncome - groupPayment));
            }

            addTotalRow(report, items);

            PrintPreview.show(report);
        }

        // چاپ سند کارکرد و پرداختی به تفکیک کارمند
        private void btn_print_teammate(object sender, RoutedEventArgs e)
        {
            var items = gridItems();
            string currency = SettingModel.getCurrency();

            var report = new PrintReport("گزارش کارکرد و پرداختی به تفکیک کارمند", printSubTitle());

            report
                .column("ردیف", 40, TextAlignment.Center)
                .column("کارمند", 0, TextAlignment.Center)
                .column("جمع کارکرد [" + currency + "]", 0, TextAlignment.Center)
                .column("جمع پرداختی [" + currency + "]", 0, TextAlignment.Center)
                .column("مانده", 0, TextAlignment.Center);

            int i = 0;
            // Rows are grouped by teammate name, and rows with no name form one group under an
            // empty key. Because a name is used as the key, teammates who share a name are merged
            // into one row.
            foreach (var group in items.GroupBy(t => t.teammate_name ?? "").OrderBy(g => g.Key))
            {
                i++;
                
                double groupIncome = group.Where(q => q.type == "in").Sum(q => q.amount);
                double groupPayment = group.Where(q => q.type == "out").Sum(q => q.amount);
                
                report.row(i.ToString(), group.Key, groupIncome.ToString("N0"), groupPayment.ToString("N0"), balanceTitle(groupIncome - groupPayment));
            }

            addTotalRow(report, items);

            PrintPreview.show(report);
        }

        // افزودن ردیف جمع کل به سند گزارش کارکنان
        protected void addTotalRow(PrintReport report, List<TeammateTransactionRow> items)
        {
            double incomeAmount = items.Where(q => q.type == "in").Sum(q => q.amount);
            double paymentAmount = items.Where(q => q.type == "out").Sum(q => q.amount);
           
            // The first cell is left empty so the total row has no row number. It is added
            // straight to report.rows with isSummary set, instead of through report.row.
            var totalRow = new PrintRow("", "جمع کل", 
                incomeAmount.ToString("N0"), 
                paymentAmount.ToString("N0"), 
                balanceTitle(incomeAmount - paymentAmount)
            );
            
            totalRow.isSummary = true;
            report.rows.Add(totalRow);
        }

        /// <summary>
        /// The sign is shown by a suffix rather than a minus. A positive balance gets one label, a
        /// negative balance another, and zero a third. For example, -2500 with currency "X" gives
        /// "2,500 X" followed by the negative-balance label.
        /// </summary>
        protected string balanceTitle(double balance, string currency = "")
        {
            // The currency is appended only when one is passed; the grouped report rows pass none.
            string amount = Math.Abs(balance).ToString("N0") + (currency == "" ? "" : " " + currency);

            if (balance > 0) return amount + " (بستانکار)";
            if (balance < 0) return amount + " (بدهکار)";
            return amount + " (بی\u200Cحساب)";
        }

        // زیرعنوان چاپ شامل کارمند، نوع تراکنش و بازه تاریخ فعلی
        protected string printSubTitle()
        {
            var teammate = teammate_list.SelectedItem as TeammateModel;
            var type = transaction_type.SelectedItem as ComboBoxItem;
            string from = Carbon.convertToPersionFormat(date_from.SelectedDate.Value, "dd-MM-yyyy");
            string to = Carbon.convertToPersionFormat(date_to.SelectedDate.Value, "dd-MM-yyyy");
            // Missing teammate or type selections leave their slots empty in the text.
            return $"کارمند: {teammate?.full_name} | {type?.Content} | گزارش از تاریخ: {from} تا {to}";
        }
    }
}
