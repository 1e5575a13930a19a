/*
 * Shows DivarModel rows matching one customer request in a paged grid, and shows divar_crawl_log
 * messages in a label. On load, HandleSearchAsync(true) fetches the first page, then the grid's
 * inner ScrollViewer is hooked so that reaching the bottom fetches the next page. The scroll,
 * button and load paths share the paging state (lastPostId, indexId, hasMorePost) and the
 * isLoading flag, so only one fetch runs at a time. getQuery turns the request into a SqlKata
 * query, and each fetch clones it once for the count and once for the page.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.EstateSubscription.Model;
using DalraVan.Modules.Zone.Model;
using HandyControl.Data;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using static DalraVan.Modules.Core.Classes.BugReport;
using static DalraVan.Modules.Core.Classes.CoreHelper;

namespace DalraVan.Modules.EstateSubscription.Views
{
    /// <summary>
    /// Interaction logic for EstateSubscriptionItems.xaml
    /// </summary>
    public partial class EstateSubscriptionItems : Page
    {
        /// <summary>
        /// Replaced on every fetch and cancelled on unload, so a query that finishes after the page
        /// leaves is dropped.
        /// </summary>
        CancellationTokenSource cancellation;
        readonly CustomerCommunicationModel request;
        /// <summary>
        /// Used as a row offset: after two full pages it is 60, so the next fetch is
        /// Offset(60).Limit(30).
        /// </summary>
        private int lastPostId = 0;
        /// <summary>
        /// Only the scroll path checks this; the more button fetches regardless.
        /// </summary>
        private bool hasMorePost = false;
        protected int indexId = 0;
        private bool isLoading = false;
        public EstateSubscriptionItems(CustomerCommunicationModel _req)
        {
            InitializeComponent();
            request = _req;
            DivarModel.setCacheZones();
            Loaded += EstateSubscriptionItems_Loaded;
            Unloaded += EstateSubscriptionItems_Unloaded;
        }
        /// <summary>
        /// Loaded can fire again when the page is shown again in a frame; each time the list
        /// restarts and the listener is re-registered, matched by the unlisten on unload.
        /// </summary>
        private async void EstateSubscriptionItems_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await HandleSearchAsync(true);
                AttachScrollViewer();
                Event.listen<string>("divar_crawl_log", setDivarCrawlLog);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }
        public void setDivarCrawlLog(string str)
        {
            ui(() =>
            {
                label_check_crawl.Text = str;
            });
        }
        private void EstateSubscriptionItems_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cancelling makes the token checks in HandleSearchAsync throw, so a running fetch
                // discards its result; nulling lets the next fetch create a fresh source.
                cancellation?.Cancel();
                cancellation?.Dispose();
                cancellation = null;
                Event.unlisten("divar_crawl_log", setDivarCrawlLog);
            }
            catch (Exception ex)
            {
                LogError(ex);
            }
        }
        private void AttachScrollViewer()
        {
            // Deferred to ContextIdle because the ScrollViewer inside itemsGrid's template exists
            // only after layout; removing before adding keeps one subscription across repeated
            // loads.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var sv = FindVisualChild<ScrollViewer>(itemsGrid);
                if (sv != null)
                {
                    sv.ScrollChanged -= ScrollViewer_ScrollChanged;
                    sv.ScrollChanged += ScrollViewer_ScrollChanged;
                }
            }), DispatcherPriority.ContextIdle);
        }
        private async void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Adding rows also raises ScrollChanged; this stops those events from starting a
            // second fetch.
            if (isLoading) return;
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null)
                return;
            // Within 50 units of the end counts as bottom: with ScrollableHeight 1000, an offset
            // of 950 triggers a load.
            bool isAtBottom = scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight - 50;
            if (isAtBottom && hasMorePost)
            {
                await HandleSearchAsync(false);
            }
        }
        private async void btn_refresh(object sender, RoutedEventArgs e)
        {
            await HandleSearchAsync(true);
        }
        private async void btn_more(object sender, RoutedEventArgs e)
        {
            await HandleSearchAsync(false);
        }
        /// <summary>
        /// With reset true it starts again from row 0; with false it appends the next 30 rows.
        /// </summary>
        public async Task HandleSearchAsync(bool reset = false)
        {
            if (isLoading) return;
            isLoading = true;

            cancellation?.Cancel();
            cancellation?.Dispose();
            cancellation = new CancellationTokenSource();
            var token = cancellation.Token;

            try
            {
                // پاکسازی دیتا
                if (reset)
                {
                    indexId = 0;
                    lastPostId = 0;
                    itemsGrid.Items.Clear();
                    notFoundPanel.Visibility = Visibility.Collapsed;
                }

                // نمایش لودینگ
                loadingPanel.Visibility = itemsGrid.Items.Count == 0
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                // The full-page indicator shows for an empty grid and the small one when
                // appending, so exactly one is visible during a fetch.
                loadingMore.Visibility = itemsGrid.Items.Count > 0
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                // Runs off the UI thread; cloning keeps the count's aggregate and the paging
                // clauses out of each other's query.
                var result = await Task.Run(() =>
                {
                    token.ThrowIfCancellationRequested();

                    var query = getQuery(request);
                    var total = query.Clone().Count<int>();

                    token.ThrowIfCancellationRequested();

                    var items = query.Clone()
                        .Offset(lastPostId)
                        .Limit(30)
                        .Get<DivarModel>()
                        .ToList();

                    token.ThrowIfCancellationRequested();

                    // A page of exactly 30 sets this even if nothing follows; the next fetch then
                    // returns no rows and clears it.
                    bool more = items.Count >= 30;

                    return (total, items, more);

                }, token);

                token.ThrowIfCancellationRequested();

                // Total matches over divar_limit, formatted with the current culture's group
                // separators, e.g. 1,250/2,000.
                label_find_count.Text =
                    result.total.ToString("N0") + "/" +
                    request.divar_limit.ToString("N0");

                foreach (var item in result.items)
                {
                    // Numbering continues across pages: the second page gets 31 to 60.
                    indexId++;
                    item.index_id = indexId;
                    itemsGrid.Items.Add(item);
                }

                // مدیریت صفحه
                hasMorePost = result.more;
                lastPostId += result.items.Count;

                // اگر هیچ چیزی نیست
                if (itemsGrid.Items.Count == 0)
                {
                    notFoundPanel.Visibility = Visibility.Visible;
                }
            }
            catch (OperationCanceledException)
            {
                // عمداً کنسل شده
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                // Cleared here so a failed or cancelled fetch does not block later ones.
                isLoading = false;

                // پنهان کردن لودینگ
                loadingPanel.Visibility = Visibility.Collapsed;
                loadingMore.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Depth-first: tests each child before descending into it and returns the first match, or
        /// null.
        /// </summary>
        static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T tChild)
                    return tChild;
                var result = FindVisualChild<T>(child);
                if (result != null)
                    return result;
            }
            return null;
        }
        public static Query getQuery(CustomerCommunicationModel request)
        {
            var type = request.request_type;
            if (type == "mortgage_rent")
            {
                type = "rent";
            }
            var list_type2 = new List<string>();
            // Other request_type2 values leave the list empty, so no type2 filter is added.
            switch (request.request_type2)
            {
                case "residential":
                    list_type2 = new() { "apartment", "villa" };
                    break;
                case "commercial-property":
                    list_type2 = new() { "office", "store", "industrial-agricultural-property" };
                    break;
                case "temporary":
                    list_type2 = new() { "temporary-suite-apartment", "industrial-agricultural-property", "temporary-villa", "temporary-workspace" };
                    break;
            }
            Query query = new DivarModel().Query()
                .OrderByDesc(["id"]);
            // قیمت مسکن
            var column_type = "";
            // sale and presale put the budget on ghimet_kel; mortgage_rent puts it on vadie and
            // also filters monthly_rent; other types get no price filter.
            switch (request.request_type)
            {
                case "sale":
                    column_type = "ghimet_kel";
                    break;
                case "mortgage_rent":
                    column_type = "vadie";
                    // Both bounds above zero give a between; only max gives <=; otherwise a
                    // nonzero min gives >=. E.g. min 0 and max 500 yield monthly_rent <= 500.
                    if (request.mortgagerent_rent_amount_max > 0 && request.mortgagerent_rent_amount_min > 0)
                    {
                        query.WhereBetween("monthly_rent", request.mortgagerent_rent_amount_min, request.mortgagerent_rent_amount_max);
                    }
                    else if (request.mortgagerent_rent_amount_max > 0)
                    {
                        query.Where("monthly_rent", "<=", request.mortgagerent_rent_amount_max);
                    }
                    else if (request.mortgagerent_rent_amount_min != 0)
                    {
                        query.Where("monthly_rent", ">=", request.mortgagerent_rent_amount_min);
                    }
                    break;
                case "presale":
                    column_type = "ghimet_kel";
                    break;
            }
            if (!string.IsNullOrEmpty(column_type))
            {
                if (request.maximum_budget > 0 && request.minimum_budget > 0)
                {
                    query.WhereBetween(column_type, request.minimum_budget, request.maximum_budget);
                }
                else if (request.maximum_budget > 0)
                {
                    query.Where(column_type, "<=", request.maximum_budget);
                }
                else if (request.minimum_budget != 0)
                {
                    query.Where(column_type, ">=", request.minimum_budget);
                }
            }
            // شهر و منطقه
            if (request.estate_city_id != null)
            {
                // An id with no matching zone row drops the city filter but keeps the type
                // filters.
                var city = new ZoneModel().find<ZoneModel>(request.estate_city_id.Value);
                if (city != null)
                {
                    query.Where("city_id", city.id);
                }
                // The type and type2 filters are added only when a city id is set.
                query.Where("type", type);
                if (list_type2.Count > 0)
                {
                    query.WhereIn("type2", list_type2);
                }
            }
            if (request.estate_zone_id != null)
            {
                var zone = new ZoneModel().find<ZoneModel>(request.estate_zone_id.Value);
                if (zone != null)
                {
                    query.Where("zone_id", zone.id);
                }
            }
            return query;
        }
    }
}
