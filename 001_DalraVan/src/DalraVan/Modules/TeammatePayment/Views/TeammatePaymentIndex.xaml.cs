/*
 * Page listing teammate payments for a date range, with optional teammate and text filters, a
 * running total and a printable report. The constructor sets the range to the current Persian
 * month before the first query, and isSetFilter keeps date-change events from querying until both
 * dates are set. Every filter change, and every add, edit or delete through FormTeammatePayment,
 * reruns refreshItemsGrid, which rebuilds the grid and total from the database.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Views;
using DalraVan.Modules.Setting.Model;
using HandyControl.Controls;
using HandyControl.Data;
using Scriban;
using Modules.Login;
using Modules.Teammate.Model;
using Modules.TeammatePayment.Model;
using SqlKata.Execution;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.TeammatePayment.Views
{
    /// <summary>
    /// Interaction logic for TeammatePaymentIndex.xaml
    /// </summary>
    public partial class TeammatePaymentIndex : Page
    {
        /// <summary>
        /// Free text from the search bar; empty disables the text filter.
        /// </summary>
        public string search = "";
        /// <summary>
        /// Null means all teammates; choosing the placeholder entry sets it back to null.
        /// </summary>
        public TeammateModel teammateSelect = null;

        public bool isSetFilter = false;
        public TeammatePaymentIndex()
        {
            this.InitializeComponent();
            setFilter();
            refreshItemsGrid();
            getTeammateList();
        }
        protected void setFilter()
        {
            var now = DalraVan.Modules.Core.Carbon.Now();
            var toDay = DalraVan.Modules.Core.Carbon.convertToPersion(now);


            // Range is the whole current Persian month: day 1 at 00:00:00 through one second
            // before day 1 of the next month, e.g. month 6 runs to 31/6 23:59:59 since that month
            // has 31 days.
            var firstDay = new MD.PersianDateTime.PersianDateTime(toDay.Year, toDay.Month, 1);
            var lastDay = firstDay.AddMonths(1).AddSeconds(-1);
            date_from.SelectedDate = firstDay.ToDateTime();
            date_to.SelectedDate = lastDay.ToDateTime();
            isSetFilter = true;
        }

        private void filter_date_change(object sender, SelectionChangedEventArgs e)
        {
            if (isSetFilter == false)
            {
                return;
            }
            refreshItemsGrid();
        }


        public void refreshItemsGrid()
        {
            var tablenameteammate = new TeammateModel().table;
            var tablename = new TeammatePaymentModel().table;
            // Selects only payment columns so joined teammate columns don't overwrite fields like
            // id on the mapped models; the left join keeps payments whose teammate row is missing
            // and lets the search match teammate names. Only the current user's payments between
            // the two dates are listed, newest first.
            var paymentList = new TeammatePaymentModel().Query().Select(tablename + ".*").OrderByDesc(tablename + ".id").WhereBetween(tablename + ".payment_date", DalraVan.Modules.Core.Carbon.convertObjectStr(date_from.SelectedDate, "yyyy-MM-dd HH:mm:ss"), DalraVan.Modules.Core.Carbon.convertObjectStr(date_to.SelectedDate, "yyyy-MM-dd HH:mm:ss")).Where(tablename + ".user_id", Auth.userId)
                .LeftJoin(tablenameteammate, join => join.On(tablenameteammate + ".id", tablename + ".teammate_id"))
                 .When(teammateSelect != null, q => q.Where("teammate_id", teammateSelect.id))
                .When(search != "", q =>
            {
                // The OR conditions sit in one nested group so they combine with the date, user
                // and teammate conditions by AND instead of widening the result.
                q.Where(q2 =>
                {
                    q2.OrWhereLike(tablename + ".amount", "%" + search + "%");
                    q2.OrWhereLike(tablename + ".description", "%" + search + "%");
                    q2.OrWhereLike(tablenameteammate + ".name", "%" + search + "%");
                    q2.OrWhereLike(tablenameteammate + ".fmaily", "%" + search + "%");
                    return q2;
                });
                return q;
            }).Get<TeammatePaymentModel>();
            itemsGrid.ItemsSource = paymentList;
            var currency = SettingModel.getCurrency();
            // The total covers exactly the listed rows, so it follows every filter.
            label_final_amount.Content = paymentList.Sum(x => x.amount).ToString("N0") + " " + currency;
        }

        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            var modal = new FormTeammatePayment();
            modal.callbackClose = refreshItemsGrid;
            Dialog.Show(modal);
        }

        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            var messageBoxResult = HandyControl.Controls.MessageBox.Show("آیا از حذف این پرداختی مطمئن هستید", "حذف پرداختی", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (messageBoxResult != MessageBoxResult.Yes)
            {
                return;
            }
            // The row button's DataContext is the payment bound to that grid row.
            Button btn = (Button)sender;
            var formData = (TeammatePaymentModel)btn.DataContext;

            formData.delete();
            refreshItemsGrid();
        }


        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var formData = (TeammatePaymentModel)btn.DataContext;
            var modal = new FormTeammatePayment(formData);
            modal.callbackClose = () => { refreshItemsGrid(); getTeammateList(); };
            Dialog.Show(modal);
        }




        private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
        {
            search = e.Info;
            refreshItemsGrid();
        }

        private void select_teammate_click(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            teammateSelect = e.AddedItems[0] as TeammateModel;
            // Id 0 is taken as the prepended "all" entry, which is built without an id; choosing
            // it clears the teammate filter.
            if (teammateSelect.id == 0)
            {
                teammateSelect = null;
            }
            refreshItemsGrid();

        }

        protected void getTeammateList()
        {
            var teammates = new TeammateModel().Query().OrderByDesc("id").Get<TeammateModel>();
            // The placeholder goes first so the list opens with the option to show every teammate.
            teammates = teammates.Prepend(new TeammateModel()
            {
                full_name = "همه"
            });
            teammate_list.ItemsSource = teammates;
        }

        private void btn_print_click(object sender, RoutedEventArgs e)
        {
            // Prints what the grid currently shows, with the same date range formatted as Persian
            // dd-MM-yyyy.
            var source = itemsGrid.ItemsSource as List<TeammatePaymentModel>;
            var fromDateStr = Core.Carbon.convertToPersionFormat(date_from.SelectedDate.Value, "dd-MM-yyyy");
            var toDateStr = Core.Carbon.convertToPersionFormat(date_to.SelectedDate.Value, "dd-MM-yyyy");

            var teammate = teammate_list.SelectedItem as TeammateModel;
            var currency = Setting.Model.SettingModel.getCurrency();

            var template = Core.FileSystem.getContents("Modules\\TeammatePayment\\Print\\print.html");
            var templateData = Scriban.Template.Parse(template);
            // Fills the Scriban print template with the listed rows, the teammate name (blank when
            // nothing is selected) and the total label text, then shows the rendered HTML in a
            // PrintHtml dialog.
            var rendered = templateData.Render(
                new
                {
                    finalAmount = currency,
                    items = source,
                    title = "گزارش پرداختی ها",
                    rangeDate = "کارمند: " + teammate?.full_name + " | گزارش از تاریخ: " + fromDateStr + " تا " + toDateStr,
                    finalAmountHeder = label_final_amount.Content
                });

            var modal = new PrintHtml(rendered, "string");
            modal.render(false);
            Dialog.Show(modal);
        }
    }
}
