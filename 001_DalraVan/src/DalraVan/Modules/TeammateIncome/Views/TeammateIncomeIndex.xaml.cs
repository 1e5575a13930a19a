/*
 * Lists the logged-in user's teammate income records within a date range, optionally narrowed to
 * one teammate and a search text, and shows their total. The constructor sets the range to the
 * current Persian month, then loads the grid and the teammate filter. Every filter control writes
 * its field and calls refreshItemsGrid, which rebuilds the whole query from the date pickers,
 * teammateSelect and search. The add and edit dialogs get refreshItemsGrid as their close
 * callback, and printing renders the rows currently in the grid into an HTML template.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.HandyCenter.Controls;
using DalraVan.Modules.Setting.Model;
using Modules.Login;
using Modules.Teammate.Model;
using Modules.TeammateIncome.Model;
using HandyControl.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.TeammateIncome.Views
{
    /// <summary>
    /// Interaction Logic For index.xaml
    /// </summary>
    public partial class TeammateIncomeIndex : Page
    {
        /// <summary>
        /// An empty string turns the text filter off.
        /// </summary>
        public string search = "";
        /// <summary>
        /// Null means all teammates; the placeholder "all" entry is turned back into null by
        /// select_teammate_click.
        /// </summary>
        public TeammateModel? teammateSelect = null;
        /// <summary>
        /// Setting the date pickers in setFilter raises filter_date_change; until this flag is true
        /// those events skip the query, so start-up loads the grid only once.
        /// </summary>
        public bool isSetFilter = false;
        public TeammateIncomeIndex()
        {
            InitializeComponent();
            // Must run before refreshItemsGrid, because the query reads date_from and date_to.
            setFilter();
            refreshItemsGrid();
            getTeammateList();
        }

        protected void setFilter()
        {
            DateTime nowDate = Carbon.Now();
            var nowPersianDate = Carbon.convertToPersion(nowDate);
            // For any day of a Persian month, the range starts on day 1 at midnight and ends one
            // second before day 1 of the next month, so a month of any length is fully covered.
            var startPersianDate = new MD.PersianDateTime.PersianDateTime(nowPersianDate.Year, nowPersianDate.Month, 1);
            var endPersianDate = startPersianDate.AddMonths(1).AddSeconds(-1);
            date_from.SelectedDate = startPersianDate.ToDateTime();
            date_to.SelectedDate = endPersianDate.ToDateTime();
            isSetFilter = true;
        }

        public void refreshItemsGrid()
        {
            string teammateTable = new TeammateModel().table;
            string teammateIncomeTable = new TeammateIncomeModel().table;

            // Only income columns are selected; the teammate join is there so the search can match
            // the teammate's full_name.
            var data = new TeammateIncomeModel().Query()
                    .Select(teammateIncomeTable + ".*")
                    .OrderByDesc(teammateIncomeTable + ".id")
                    .WhereBetween(teammateIncomeTable + ".income_date", Carbon.convertObjectStr(date_from.SelectedDate, "yyyy-MM-dd HH:mm:ss"), Carbon.convertObjectStr(date_to.SelectedDate, "yyyy-MM-dd HH:mm:ss"))
                    .Where(teammateIncomeTable + ".user_id", Auth.userId)
                    .LeftJoin(teammateTable, q => q.On(teammateTable + ".id", teammateIncomeTable + ".teammate_id"))
                    .When(teammateSelect != null, q => q.Where("teammate_id", teammateSelect.id))
                    .When(search != "", q =>
                    {
                        // Nesting the three OrWhereLike calls keeps the ORs inside one group that
                        // is ANDed with the user and date filters; a search of 500 matches rows
                        // whose amount, description or teammate name contains 500.
                        q.Where(q2 =>
                        {
                            q2.OrWhereLike(teammateIncomeTable + ".amount", "%" + search + "%");
                            q2.OrWhereLike(teammateIncomeTable + ".description", "%" + search + "%");
                            q2.OrWhereLike(teammateTable + ".full_name", "%" + search + "%");
                            return q2;
                        });
                        return q;
                    })
                    .Get<TeammateIncomeModel>();
            itemsGrid.ItemsSource = data;
            var currency = SettingModel.getCurrency();
            // The total covers only the rows just loaded, shown with thousands separators, no
            // decimals and the configured currency.
            label_final_amount.Content = (data.Sum(x => x.amount)).ToString("N0") + " " + currency;
        }

        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            FormTeammateIncome form = new Views.FormTeammateIncome();
            form.callbackClose = refreshItemsGrid;
            HandyControl.Controls.Dialog.Show(form);
        }

        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = HandyControl.Controls.MessageBox.Show("آیا از حذف این درآمد مطمئن هستید", "حذف درآمد", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            Button button = (Button)sender;
            var item = (TeammateIncomeModel)button.DataContext;
            item.delete();
            refreshItemsGrid();
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            var item = (TeammateIncomeModel)button.DataContext;
            FormTeammateIncome form = new Views.FormTeammateIncome(item);
            // Editing also reloads the teammate filter list, as well as the grid.
            form.callbackClose = () => { refreshItemsGrid(); getTeammateList(); };
            HandyControl.Controls.Dialog.Show(form);
        }

        private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
        {
            search = e.Info;
            refreshItemsGrid();
        }

        private void select_teammate_click(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            teammateSelect = e.AddedItems[0] as TeammateModel;
            // The placeholder built in getTeammateList sets only full_name, so its id is 0, and
            // choosing it clears the teammate filter.
            if (teammateSelect.id == 0)
            {
                teammateSelect = null;
            }
            refreshItemsGrid();
        }

        protected void getTeammateList()
        {
            var data = new TeammateModel()
                   .Query()
                   .OrderByDesc("id")
                   .Get<TeammateModel>();
            // Puts the "all" choice at the top of the filter list without adding it to the
            // database.
            data = data.Prepend(new TeammateModel() { full_name = "همه" });
            teammate_list.ItemsSource = data;
        }

        private void filter_date_change(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (!isSetFilter)
            {
                return;
            }
            refreshItemsGrid();
        }

        private void btn_print_click(object sender, RoutedEventArgs e)
        {
            List<TeammateIncomeModel> items = itemsGrid.ItemsSource as List<TeammateIncomeModel>;

            // Both dates are printed in Persian dd-MM-yyyy form; .Value assumes both pickers hold
            // a date.
            var txtFromDate = Carbon.convertToPersionFormat(date_from.SelectedDate.Value, "dd-MM-yyyy");
            var txtToDate = Carbon.convertToPersionFormat(date_to.SelectedDate.Value, "dd-MM-yyyy");
            var selectTeammate = teammate_list.SelectedItem as TeammateModel;
            var currency = SettingModel.getCurrency();
            var html = FileSystem.getContents("Modules\\TeammateIncome\\Print\\print.html");
            // The template receives the grid rows, the currency, a header line and a sum computed
            // from the same rows, so the printed total matches label_final_amount.
            html = Scriban.Template.Parse(html).Render(new { currency = currency, items = items, title = "گزارش درآمد", title_desc = "کارمند: " + selectTeammate?.full_name + " | گزارش از تاریخ: " + txtFromDate + " تا " + txtToDate, sum = items.Sum(x => x.amount).ToString("N0") });
            var print = new Core.Views.PrintHtml(html, "string");
            print.render();
            HandyControl.Controls.Dialog.Show(print);
        }
    }
}
