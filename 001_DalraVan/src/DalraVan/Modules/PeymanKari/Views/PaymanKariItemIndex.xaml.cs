/*
 * Lists the payment items of one contract record, filtered by a text search on dic, a group, an
 * action and a person, and shows received, paid and balance totals under the grid. The
 * disableRefreshGrid flag lets the combo boxes be filled and reset without each selection change
 * firing a query. The edit, new and delete handlers reload the grid after a change and then call
 * callbackClose so the owner can update; edit and new also reload the filter lists. The print
 * handler reuses the rows and total labels of the last refresh, and two buttons open the floor and
 * people lists for the same record.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Core.Views;
using DalraVan.Modules.PeymanKari.Model;
using DalraVan.Modules.PeymanKari.ModelView;
using DalraVan.Modules.PeymanKari.Views.Floor;
using DalraVan.Modules.PeymanKari.Views.Pepole;
using DalraVan.Modules.Setting.Model;
using HandyControl.Controls;
using HandyControl.Data;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DalraVan.Modules.PeymanKari.Views
{
    public partial class PaymanKariItemIndex
    {
        /// <summary>
        /// Empty means no text filter; SearchBar_OnSearchStarted sets it and refreshes.
        /// </summary>
        public string search = "";
        PaymanKariModel currentPaymanKari;
        /// <summary>
        /// While true, refreshItemsGrid returns at once; it is set around code-driven changes to
        /// the combo boxes.
        /// </summary>
        public bool disableRefreshGrid = false;

        // Callbacks
        public Action callbackClose;
        public PaymanKariItemIndex(PaymanKariModel item)
        {
            InitializeComponent();
            currentPaymanKari = item;
            // This first load runs before the combo boxes have items, so every filter lambda sees
            // a null selection and adds no condition.
            refreshItemsGrid();
            refreshSearchFilters();

            // Index 0 is the "all" entry in each list, so these assignments change no result, and
            // the guard keeps them from starting extra queries.
            disableRefreshGrid = true;
            input_cat.SelectedIndex = 0;
            input_action.SelectedIndex = 0;
            input_pepole.SelectedIndex = 0;
            disableRefreshGrid = false;


            boxTop.title += " [" + currentPaymanKari.name + "]";
        }

        protected void refreshPepole()
        {
            // Remembers the position so the same person stays selected after the reload, provided
            // the list's order and length are unchanged.
            var lastIndex = input_pepole.SelectedIndex;
            var query = new PaymanKariPepoleModel().Query().Where("peyman_kari_id", currentPaymanKari.id).Get<PaymanKariPepoleModel>();
            // The prepended "all" entry sets only a name, and the person filter below skips any
            // entry whose id is 0.
            query = query.Prepend(new PaymanKariPepoleModel { name = "همه افراد" });
            input_pepole.ItemsSource = query;
            input_pepole.SelectedIndex = lastIndex;
        }

        protected void refreshSearchFilters()
        {
            // Replacing ItemsSource and SelectedIndex can raise selection changes, so the guard
            // holds off grid queries until both lists are rebuilt.
            disableRefreshGrid = true;
            refreshPepole();


            var lastIndex = input_cat.SelectedIndex;

            // Groups are not limited to this contract record; every group is listed.
            var catQuery = new PaymanKariCatModel().Query().Get<PaymanKariCatModel>();
            catQuery = catQuery.Prepend(new PaymanKariCatModel { name = "همه گروه ها" });
            input_cat.ItemsSource = catQuery;

            input_cat.SelectedIndex = lastIndex;
            disableRefreshGrid = false;
        }
        public void refreshItemsGrid()
        {
            if (disableRefreshGrid)
            {
                return;
            }

            // Paired with DB.cacheEnd, which is queued at the end of this method.
            DB.cacheStart();

            PaymanKariPepoleModel pepoleModel = new PaymanKariPepoleModel();
            PaymanKariItemModel pItemModel = new PaymanKariItemModel();
            // All item columns plus the person's name under the alias pepole_name for the grid.
            var columns = new List<string> {
                    pItemModel.table+".*",
                    pepoleModel.table+".name as pepole_name",
                };

            // Newest first; each filter below adds its condition only when its control holds a
            // real choice.
            var query = pItemModel.Query().OrderByDesc(pItemModel.table + ".id")
                .Where(pItemModel.table + ".peyman_kari_id", currentPaymanKari.id)
                .When(search != "", q => q.WhereLike(pItemModel.table + ".dic", "%" + search + "%"))
                .When(true, q =>
                {
                    PaymanKariCatModel catModel = (PaymanKariCatModel)input_cat.SelectedItem;
                    if (catModel == null || catModel.id == 0)
                        return q;
                    return q.Where(pItemModel.table + ".peyman_kari_cat_id", catModel.id);
                })
                .When(true, q =>
                {
                    System.Windows.Controls.ComboBoxItem action = (System.Windows.Controls.ComboBoxItem)input_action.SelectedItem;
                    // The action combo holds ComboBoxItem entries whose Tag is the stored action
                    // value; Tag "0" stands for all actions.
                    if (action == null || action.Tag.ToString() == "0")
                        return q;
                    return q.Where(pItemModel.table + ".action", action.Tag.ToString());
                })
                .When(true, q =>
                {
                    PaymanKariPepoleModel pepole = (PaymanKariPepoleModel)input_pepole.SelectedItem;
                    if (pepole != null && pepole.id != 0)
                        q.Where(pItemModel.table + ".peyman_kari_pepole_id", pepole.id);
                    return q;
                })
                .LeftJoin(pepoleModel.table, (q) => q
                    .On(pepoleModel.table + ".id", pItemModel.table + ".peyman_kari_pepole_id", "="))
                .Select(columns.ToArray());

            var items = query.Get<PaymanKariItemFormIndexModel>();
            itemsGrid.ItemsSource = items;


            // Action 1 counts as paid, and every other action value counts as received.
            double payTotal = 0, getTotal = 0;
            foreach (var item in items)
            {
                if (item.action == 1)
                {
                    payTotal += item.amount;
                }
                else
                {
                    getTotal += item.amount;
                }
            }

            var currency = SettingModel.getCurrency();
            label_action_status_get.Content = getTotal.ToString("N0") + " " + currency;
            label_action_status_pay.Content = payTotal.ToString("N0") + " " + currency;
            // A positive balance gets the creditor suffix and a negative one the debtor suffix:
            // received 500 and paid 200 gives 300 creditor, while received 100 and paid 250 gives
            // -150, shown as 150 debtor. "N0" adds group separators and drops decimals.
            double finalState = getTotal - payTotal;
            if (finalState == 0)
                label_action_status_final.Content = "0";
            else if (finalState >= 1)
                label_action_status_final.Content = finalState.ToString("N0") + " " + currency + " بستانکار";
            else
                label_action_status_final.Content = Math.Abs(finalState).ToString("N0") + " " + currency + " بدهکار";

            // Queued at Background priority, so the cache ends only after pending higher-priority
            // work such as binding and rendering the new rows.
            Dispatcher.BeginInvoke(new Action(() => DB.cacheEnd()),
                System.Windows.Threading.DispatcherPriority.Background);
        }
        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            PaymanKariItemForm form = new PaymanKariItemForm(currentPaymanKari, null);
            // After a save the grid and both filter lists reload, since the item may use a new
            // group or person, and then the owner is told.
            form.callbackClose = () =>
            {
                refreshItemsGrid();
                refreshSearchFilters();
                callbackClose();
            };
            Dialog.Show(form);
        }

        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = HandyControl.Controls.MessageBox.Show("آیا از حذف این پرداخت مطمئن هستید", "حذف پرداخت", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result != MessageBoxResult.Yes)
                return;


            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
            PaymanKariItemModel item = button.DataContext as PaymanKariItemModel;

            item.delete();
            // onUpdateStatus runs after the row is deleted and before the grid reloads and the
            // owner is notified.
            currentPaymanKari.onUpdateStatus();
            refreshItemsGrid();
            callbackClose();
        }

        private void btn_item_edit_click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
            PaymanKariItemModel item = button.DataContext as PaymanKariItemModel;

            PaymanKariItemForm form = new PaymanKariItemForm(currentPaymanKari, item);

            form.DataContext = item;
            form.callbackClose = () =>
            {
                refreshItemsGrid();
                refreshSearchFilters();
                callbackClose();
            };
            Dialog.Show(form, "");
        }

        private void SearchBar_OnSearchStarted(object sender, FunctionEventArgs<string> e)
        {
            // An empty string removes the text filter on this refresh.
            this.search = e.Info;
            this.refreshItemsGrid();
        }

        private void search_cat_change(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            refreshItemsGrid();
        }

        private void search_action_change(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            refreshItemsGrid();
        }

        private void btn_print_click(object sender, RoutedEventArgs e)
        {
            PrintHtml printHtml = new PrintHtml("Modules\\PeymanKari\\Print\\pay.html", "file");
            printHtml.pageTitle = "گزارش پیمانکاری";
            PaymanKariCatModel gp = input_cat.SelectedItem as PaymanKariCatModel;
            // The labels already end with the currency. gp is the "all groups" entry when no group
            // filter is chosen.
            printHtml.pageSubTitle = @$"طرف حساب: {currentPaymanKari.name} "
             + $"| پرداخت: {label_action_status_pay.Content} "
             + $"| دریافت: {label_action_status_get.Content} "
             + $"| وضعیت: {label_action_status_final.Content} "
             + $"| گروخ بندی: {gp.name} ";
            // Row numbers start at 1 and follow the grid's current order and filters.
            int i = 0;
            foreach (PaymanKariItemModel item in itemsGrid.ItemsSource)
            {
                i++;
                printHtml.rowDataTable += "<tr>" +
                $"<td>{i}</td>" +
                $"<td>{item.name}</td>" +
                $"<td>{item.created_format}</td>" +
                $"<td>{item.type_label}</td>" +
                $"<td>{item.action_label}</td>" +
                $"<td>{ item.debtor}</td>" +
                $"<td>{ item.creditor }</td>" +
                $"</tr>";
            }
            // With zero rows the loop never appends, so this keeps the table body from staying
            // null.
            printHtml.rowDataTable ??= "";
            printHtml.vars.Add("currency", SettingModel.getCurrency());

            printHtml.render(true);
            Dialog.Show(printHtml);
        }

        private void btn_new_floor_click(object sender, RoutedEventArgs e)
        {
            // Opens the floor list with no callback, so nothing in this view reloads when floors
            // change.
            Floor.PaymanKariFloorIndex paymanKariFloorIndex = new Floor.PaymanKariFloorIndex(currentPaymanKari);
            Dialog.Show(paymanKariFloorIndex);
        }

        private void btn_new_people_click(object sender, RoutedEventArgs e)
        {
            PaymanKariPepoleIndex paymanKariPepoleIndex = new PaymanKariPepoleIndex(currentPaymanKari);
            // Only the person combo reloads when the people list refreshes.
            paymanKariPepoleIndex.callbackClose = () => refreshPepole();
            Dialog.Show(paymanKariPepoleIndex);
        }
    }
}
