/*
 * Searches locally stored DivarModel rows with the user's filters, shows them page by page in a
 * grid that loads more on scroll, and runs a background DivarCrawl loop while the page is open.
 * The constructor loads saved settings into formData and priceFilter, fills the combo boxes,
 * restores their selections and subscribes to the crawl events. HandleSearchAsync runs
 * fillFormData, which also saves the settings. It then pages through getQuery results capped at a
 * snapshot id, topId, and can start the crawl. Each crawl-new event runs checkNewItems, which puts
 * rows above lastNewId at the top of the grid. The isLoading and isCheckingNew flags keep the
 * paging and new-item paths from overlapping.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.EstateSubscription.Classes;
using DalraVan.Modules.EstateSubscription.Model;
using DalraVan.Modules.EstateSubscription.Views;
using DalraVan.Modules.Zone.Classes;
using DalraVan.Modules.Zone.Model;
using HandyControl.Data;
using HandyControl.Tools.Extension;
using SqlKata;
using SqlKata.Execution;
using SqlKata.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;



namespace DalraVan.Modules.EstateSubscription.Views
{
    public partial class DivarSearchIndex : Page
    {
        /// <summary>
        /// Largest number of rows one HandleSearchAsync call adds to the grid.
        /// </summary>
        protected const int pageSize = 30;
        /// <summary>
        /// Used only as the starting point of the enum-group query in setInputs.
        /// </summary>
        protected EstateEnumGroupModel newGroup = new();
        protected IEnumerable<EstateEnumGroupModel> estateEnumGroups = new List<EstateEnumGroupModel>();
        protected IEnumerable<EstateEnumItemModel> estateEnumItems = new List<EstateEnumItemModel>();
        protected CustomerCommunicationModel formData = new();
        /// <summary>
        /// Bound to box_price in the constructor. It is bound only after fillFormDataBySetting has
        /// replaced it with the saved price filter, so the binding targets the restored object.
        /// </summary>
        protected DivarPriceFilterModel priceFilter = new();
        protected DivarSearchSettingModel setting;
        /// <summary>
        /// loadedCount counts only rows added by paging and is the next offset. pagedTotal is the
        /// snapshot count after the limit cap. newCount counts rows added by checkNewItems, kept
        /// apart so top inserts never shift the paging offset.
        /// </summary>
        protected int loadedCount = 0;
        protected int pagedTotal = 0;
        protected int newCount = 0;
        /// <summary>
        /// Set from divar_limit when it is positive, otherwise int.MaxValue, meaning no cap. It
        /// caps the paged total and the new-item count separately.
        /// </summary>
        protected int limitValue = int.MaxValue;
        protected bool hasMorePost = false;
        /// <summary>
        /// Running row number. Each row added, paged or new, takes the next value, so numbers
        /// follow arrival order and not grid position.
        /// </summary>
        protected int indexId = 0;
        protected bool isLoading = false;
        private CancellationTokenSource? cancellation;
        private CancellationTokenSource? crawlCancellation;
        /// <summary>
        /// True only while the constructor restores saved selections, so change_type ignores the
        /// SelectionChanged events this causes.
        /// </summary>
        protected bool flagLoadingFirst = true;
        protected List<string> typeEstateItems = new();
        /// <summary>
        /// Highest id at the last reset search. Later pages filter on id &lt;= topId, so rows
        /// stored during browsing cannot shift offsets or appear twice.
        /// </summary>
        protected int topId = 0;
        /// <summary>
        /// Highest id already handled by checkNewItems. A reset search sets it to topId so only
        /// rows newer than the snapshot count as new.
        /// </summary>
        protected int lastNewId = 0;
        protected bool isCheckingNew = false;
        protected bool flagFirstLoad = true;
        /// <summary>
        /// Single shared page instance. btn_reset_click clears it so getInstance builds a fresh
        /// page.
        /// </summary>
        protected static DivarSearchIndex? instance;
        public static DivarSearchIndex getInstance()
        {
            if (instance == null)
            {
                instance = new DivarSearchIndex();
            }
            return instance;
        }
        /// <summary>
        /// Order matters here. The settings must be loaded before fillFormDataBySetting, and
        /// box_price exists only after InitializeComponent. setInputs fills the ItemsSource lists
        /// before fillInputsBySetting selects values in them. flagLoadingFirst is cleared only
        /// after restoring so change_type stays quiet until then.
        /// </summary>
        public DivarSearchIndex()
        {
            setting = DivarSearchSettingModel.load();
            fillFormDataBySetting();

            this.DataContext = formData;
            InitializeComponent();
            box_price.DataContext = priceFilter;

            DivarModel.setCacheZones();
            setInputs();

            fillInputsBySetting();
            flagLoadingFirst = false;

            Event.listen<string>("divar_crawl_log", setDivarCrawlLog);
            Event.listen<string>("divar_crawl_new", onDivarCrawlNew);

            this.Loaded += DivarSearchIndex_Loaded;

        }
        /// <summary>
        /// Loaded can fire each time the page is shown. The scroll hook is reattached every time,
        /// but flagFirstLoad allows only one automatic search, without a crawl, and only when a
        /// search was saved before.
        /// </summary>
        private async void DivarSearchIndex_Loaded(object sender, RoutedEventArgs e)
        {
            AttachScrollViewer();
            if (flagFirstLoad)
            {
                flagFirstLoad = false;
                if (setting.has_data)
                {
                    await HandleSearchAsync(true, false);
                }
            }
        }
        /// <summary>
        /// Request types are not copied here; fillInputsBySetting restores them through the combo
        /// boxes. The zone id is copied so city_selected can reselect it after zones load.
        /// </summary>
        protected void fillFormDataBySetting()
        {
            formData.divar_status = setting.divar_status;
            formData.divar_limit = setting.divar_limit;
            formData.estate_estate_area = setting.estate_estate_area;
            formData.estate_foundation = setting.estate_foundation;
            formData.estate_all_floors = setting.estate_all_floors;
            formData.estate_number_unit_per_floor = setting.estate_number_unit_per_floor;
            formData.estate_number_sleeps = setting.estate_number_sleeps;
            formData.estate_floor = setting.estate_floor;
            formData.estate_zone_id = setting.estate_zone_id;
            priceFilter = setting.price ?? new DivarPriceFilterModel();
        }
        /// <summary>
        /// request_type is selected first and handleSelectedType is called directly, because
        /// change_type returns early during construction. addType2 clears input_request_type2, so
        /// request_type2 can only be selected after that. State, city and zone are then set from
        /// parent to child.
        /// </summary>
        protected void fillInputsBySetting()
        {
            if (!String.IsNullOrEmpty(setting.request_type))
            {
                input_request_type.SelectedItem = input_request_type.Items.Cast<ComboBoxItem>().FirstOrDefault(i => i.Tag!.ToString() == setting.request_type);
            }

            handleSelectedType();
            handlePriceBoxes();

            if (!String.IsNullOrEmpty(setting.request_type2))
            {
                input_request_type2.SelectedItem = input_request_type2.Items.Cast<ComboBoxItem>().FirstOrDefault(i => i.Tag!.ToString() == setting.request_type2);
            }

            input_status.SelectedItem = input_status.Items.Cast<ComboBoxItem>().FirstOrDefault(i => i.Tag!.ToString() == (setting.divar_status ? "True" : "False"));

            if (setting.estate_type_estate_id.HasValue)
            {
                input_type_estate.SelectedValue = setting.estate_type_estate_id;
            }
            if (setting.estate_total_area_type_id.HasValue)
            {
                input_total_area_type.SelectedValue = setting.estate_total_area_type_id;
            }
            if (setting.estate_state_id.HasValue)
            {
                input_state.SelectedValue = setting.estate_state_id;
            }
            if (setting.estate_city_id.HasValue)
            {
                input_city.SelectedValue = setting.estate_city_id;
            }
            if (setting.estate_zone_id.HasValue)
            {
                input_zone.SelectedValue = setting.estate_zone_id;
            }
            if (setting.form_hidden)
            {
                box_form.Visibility = Visibility.Collapsed;
                btn_toggle_form.Content = "نمایش فرم";
            }
        }
        /// <summary>
        /// Combines formData values with the selected objects of the combo boxes, storing only
        /// their ids. Setting has_data makes the next page load run a search automatically.
        /// fillFormData calls this before every search, so each search persists its filters.
        /// </summary>
        protected void saveSetting()
        {
            setting.request_type = formData.request_type;
            setting.request_type2 = formData.request_type2;
            setting.divar_status = formData.divar_status;
            setting.divar_limit = formData.divar_limit;

            var selectedTypeEstate = input_type_estate.SelectedItem as EstateEnumItemModel;
            setting.estate_type_estate_id = selectedTypeEstate?.id;

            var selectedTotalAreaType = input_total_area_type.SelectedItem as EstateEnumItemModel;
            setting.estate_total_area_type_id = selectedTotalAreaType?.id;

            setting.estate_estate_area = formData.estate_estate_area;
            setting.estate_foundation = formData.estate_foundation;
            setting.estate_all_floors = formData.estate_all_floors;
            setting.estate_number_unit_per_floor = formData.estate_number_unit_per_floor;
            setting.estate_number_sleeps = formData.estate_number_sleeps;
            setting.estate_floor = formData.estate_floor;
            var state = input_state.SelectedItem as ZoneModel;
            setting.estate_state_id = state?.id;
            var city = input_city.SelectedItem as ZoneModel;
            setting.estate_city_id = city?.id;
            var zone = input_zone.SelectedItem as ZoneModel;
            setting.estate_zone_id = zone?.id;
            setting.price = priceFilter;
            setting.form_hidden = this.box_form.Visibility != Visibility.Visible;
            setting.has_data = true;
            setting.save();
        }
        /// <summary>
        /// Handler for the divar_crawl_log event registered in the constructor; the received text
        /// replaces the crawl log label.
        /// </summary>
        public void setDivarCrawlLog(string str)
        {
            CoreHelper.ui(() => label_crawl_log.Text = str);
        }
        /// <summary>
        /// The token argument is not used. Every crawl-new event just runs checkNewItems, which
        /// finds new rows by comparing ids with lastNewId.
        /// </summary>
        public void onDivarCrawlNew(string token)
        {
            CoreHelper.ui(() => checkNewItems());
        }
        /// <summary>
        /// Loads every enum group and item once. setComboBoxItems then filters them in memory. Only
        /// total_area_type gets a default selection. The state combo lists zones whose parent_id is
        /// null.
        /// </summary>
        protected void setInputs()
        {
            estateEnumGroups = newGroup.Query().Get<EstateEnumGroupModel>();
            estateEnumItems = new EstateEnumItemModel().Query().Get<EstateEnumItemModel>();
            setComboBoxItems(input_type_estate, "type_estate");
            setComboBoxItems(input_total_area_type, "total_area_type", (EstateEnumItemModel val) => input_total_area_type.SelectedItem = val);

            input_state.ItemsSource = new ZoneModel().Query()
            .WhereNull("parent_id")
            .Get<ZoneModel>();
        }
        /// <summary>
        /// If no group has this key, the combo box is left as it is. The action runs only for the
        /// first item marked is_default, and not at all if none is.
        /// </summary>
        protected void setComboBoxItems(ComboBox comboBox, string key, Action<EstateEnumItemModel>? action = null)
        {
            var group = estateEnumGroups.FirstOrDefault(i => i.key == key);
            if (group == null)
            {
                return;
            }
            comboBox.ItemsSource = estateEnumItems.Where(i => i.group_id == group.id).ToList();
            if (action != null)
            {
                foreach (EstateEnumItemModel model in comboBox.ItemsSource)
                {
                    if (model.is_default == true)
                    {
                        action(model);
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Lists the children of the selected state, sorted by name, as cities. If nothing is
        /// selected, the city list keeps its old items.
        /// </summary>
        private void state_selected(object sender, SelectionChangedEventArgs e)
        {
            var model = input_state.SelectedItem as ZoneModel;
            if(model == null) { return; }
            input_city.ItemsSource = new ZoneModel().Query()
                            .Where("parent_id",model.id)
                            .OrderBy("name")
                            .Get<ZoneModel>();
        }
        /// <summary>
        /// zoneId is captured before the first fillZoneItems, which may null
        /// formData.estate_zone_id when the zone is not listed yet. Keeping it lets the second fill
        /// restore the zone after the sync. The refill is skipped if the user picked another city
        /// while the sync ran.
        /// </summary>
        private async void city_selected(object sender, SelectionChangedEventArgs e)
        {
            var city = input_city.SelectedItem as ZoneModel;
            if (city == null) return;

            var zoneId = formData.estate_zone_id;

            // نمایش فوری محله‌های کش‌شده
            fillZoneItems(city, zoneId);

            // sync شهر در بک‌گراند
            await DivarZoneSync.syncCityAsync(city.id);

            // اگر هنوز همون شهر انتخاب شده، لیست رو دوباره پر کن (بعد از sync)
            if (input_city.SelectedItem == city)
            {
                fillZoneItems(city, zoneId);
            }
        }
        /// <summary>
        /// Keeps the requested zone only if it is among the city's active items. For example, with
        /// zoneId 12 not in the list, the combo gets the items but formData.estate_zone_id becomes
        /// null, so getQuery drops the zone filter.
        /// </summary>
        protected void fillZoneItems(ZoneModel city, int? zoneId)
        {
            var items = city.activeItems(zoneId).ToList();

            input_zone.ItemsSource = items;

            if (zoneId.HasValue && items.Any(item => item.id == zoneId))
            {
                input_zone.SelectedValue = zoneId;
                formData.estate_zone_id = zoneId;
            }
            else
                formData.estate_zone_id = null;
        }
        private void change_type(object sender, SelectionChangedEventArgs e)
        {
            if (flagLoadingFirst) { return; }
            handleSelectedType();
            handlePriceBoxes();
        }
        /// <summary>
        /// Returns early if box_ghimet_kel is not assigned yet. For mortgage_rent, the deposit and
        /// monthly rent boxes replace the total price box, matching the price columns getQuery
        /// filters for that type.
        /// </summary>
        protected void handlePriceBoxes()
        {
            if (box_ghimet_kel == null) { return; }
            var tag = (input_request_type.SelectedItem as ComboBoxItem)?.Tag?.ToString();
            bool mortgageRent = tag == "mortgage_rent";
            box_ghimet_kel.Visibility = mortgageRent ? Visibility.Collapsed : Visibility.Visible;
            box_vadie.Visibility = mortgageRent ? Visibility.Visible : Visibility.Collapsed;
            box_monthly_rent.Visibility = mortgageRent ? Visibility.Visible : Visibility.Collapsed;

        }
        /// <summary>
        /// Returns early if input_request_type2 is not assigned yet. Rebuilds the subtype list only
        /// when a request type is selected.
        /// </summary>
        protected void handleSelectedType()
        {

            if(input_request_type2 == null) { return; }

            var selected = input_request_type.SelectedItem as ComboBoxItem;
            if (selected != null)
            {
                addType2(selected.Tag.ToString()!);
            }
        }
        /// <summary>
        /// mortgage_rent gets three subtypes and sale gets two. Any other tag leaves the list empty
        /// and unselected. When there are options, the first is selected.
        /// </summary>
        public void addType2(string selected)
        {
            input_request_type2.Items.Clear();
            switch (selected)
            {
                case "mortgage_rent":
                    input_request_type2.Items.Add(new ComboBoxItem()
                    {
                        Tag = "residential",
                        Content = "مسکونی"
                    });
                    input_request_type2.Items.Add(new ComboBoxItem()
                    {
                        Tag = "commercial-property",
                        Content = "اداری و تجاری"
                    });
                    input_request_type2.Items.Add(new ComboBoxItem()
                    {
                        Tag = "temporary",
                        Content = "کوتاه‌مدت"
                    });
                    break;
                case "sale":
                    input_request_type2.Items.Add(new ComboBoxItem()
                    {
                        Tag = "residential",
                        Content = "مسکونی"
                    });
                    input_request_type2.Items.Add(new ComboBoxItem()
                    {
                        Tag = "commercial-property",
                        Content = "اداری و تجاری"
                    });
                    break;
            }
            if(input_request_type2.Items.Count > 0)
            {
                input_request_type2.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// A missing status selection counts as active. typeEstateItems is rebuilt from the
        /// selected estate type before saveSetting stores everything.
        /// </summary>
        protected void fillFormData()
        {
            formData.request_type = input_request_type.SelectedValue != null ? input_request_type.SelectedValue.ToString()! : "";
            formData.request_type2 = input_request_type2.SelectedValue != null ? input_request_type2.SelectedValue.ToString() : "";
            formData.divar_status = input_status.SelectedValue == null || input_status.SelectedValue.ToString() == "True";
            typeEstateItems = getTypeEstateItems(input_type_estate.SelectedItem as EstateEnumItemModel);
            saveSetting();
        }
        /// <summary>
        /// While a crawl runs, this button stops it instead of searching; setSearchButtonState
        /// switches its label.
        /// </summary>
        private async void btn_search_click(object sender, RoutedEventArgs e)
        {
            if (isCrawling())
            {
                stopCrawl();
                label_crawl_log.Text = "کاوش متوقف شد";
                return;
            }

            await HandleSearchAsync(true, true);
        }
        /// <summary>
        /// stopCrawl and onCrawlFinished set the source to null. A non-null source that is not
        /// cancelled therefore means a crawl is running.
        /// </summary>
        protected bool isCrawling()
        {
            return crawlCancellation != null && !crawlCancellation.IsCancellationRequested;
        }
        protected void setSearchButtonState(bool crawling)
        {
            btn_search.Content = crawling ? "توقف کاوش" : "جستجو";
        }
        private async void btn_more_click(object sender, RoutedEventArgs e)
        {
            await HandleSearchAsync(false, true);
        }
        /// <summary>
        /// Stops the crawl and unsubscribes this instance's handlers so the old page no longer
        /// reacts to events. It then deletes the saved settings and navigates to a new instance
        /// built from default settings.
        /// </summary>
        private void btn_reset_click(object sender, RoutedEventArgs e)
        {
            stopCrawl();
            Event.unlisten("divar_crawl_log", setDivarCrawlLog);
            Event.unlisten("divar_crawl_new", onDivarCrawlNew);
            DivarSearchSettingModel.remove();
            instance = null;
            Router.Navigate(getInstance(), true);
        }
        public async Task HandleSearchAsync(bool reset = false, bool withCrawl = true)
        {
            // A call made while another load runs returns at once and is not queued.
            if (isLoading)
            {
                return;
            }
            isLoading = true;
            // Cancels any earlier load's token before making a new one for this run.
            cancellation?.Cancel();
            cancellation?.Dispose();
            cancellation = new CancellationTokenSource();
            var token = cancellation.Token;

            try
            {
                fillFormData();
                limitValue = formData.divar_limit > 0 ? formData.divar_limit : int.MaxValue;

                // A reset restarts numbering, paging and counts, and stops any crawl so a new one
                // can start with the new filters.
                if (reset)
                {
                    stopCrawl();
                    indexId = 0;
                    loadedCount = 0;
                    pagedTotal = 0;
                    newCount = 0;
                    itemsGrid.Items.Clear();
                    messagePanel.Visibility = Visibility.Collapsed;
                }

                // With the status inactive, the grid is cleared, a message is shown and no query
                // or crawl runs.
                if (!formData.divar_status)
                {
                    stopCrawl();
                    itemsGrid.Items.Clear();
                    indexId = 0;
                    loadedCount = 0;
                    pagedTotal = 0;
                    newCount = 0;
                    hasMorePost = false;
                    label_find_count.Text = "0";
                    label_message.Text = "وضعیت درخواست غیرفعال است";
                    messagePanel.Visibility = Visibility.Visible;
                    return;
                }

                // The full loading panel shows on an empty grid. The smaller loadingMore indicator
                // shows when adding to existing rows.
                loadingPanel.Visibility = (itemsGrid.Items.Count == 0) ? Visibility.Visible : Visibility.Collapsed;
                loadingMore.Visibility = (itemsGrid.Items.Count > 0) ? Visibility.Visible : Visibility.Collapsed;

                // Field values are copied into locals before the background task reads them.
                var limit = limitValue;
                var offset = loadedCount;
                var request = formData;
                var typeEstate = typeEstateItems;
                var price = priceFilter;
                // Only a reset takes a new snapshot inside the task. Later pages reuse topId so
                // every page comes from the same set of ids.
                int maxId = reset ? 0 : topId;

                var result = await Task.Run(() =>
                {
                    token.ThrowIfCancellationRequested();
                    if (reset)
                    {
                        maxId = getMaxId();
                    }
                    var query = getQuery(request, typeEstate, price).Where("id", "<=", maxId);
                    var total = query.Clone().Count<int>();
                    token.ThrowIfCancellationRequested();

                    // Example: total 100, limit 50 and offset 30 give limitedTotal 50 and take =
                    // min(30, 50 - 30) = 20. Once offset reaches limitedTotal, take is zero or
                    // less and no rows are fetched.
                    var limitedTotal = Math.Min(total, limit);
                    var take = Math.Min(pageSize, limitedTotal - offset);
                    List<DivarModel> pageItems = new();
                    if (take > 0)
                    {
                        pageItems = query.Clone().Offset(offset).Limit(take).Get<DivarModel>().ToList();

                    }
                    token.ThrowIfCancellationRequested();

                    return (MaxId: maxId, Total: limitedTotal, Items: pageItems);
                }, token);

                token.ThrowIfCancellationRequested();
                // lastNewId moves to the new snapshot only on reset, so checkNewItems treats
                // everything above it as new.
                topId = result.MaxId;
                if (reset)
                {
                    lastNewId = topId;
                }
                pagedTotal = result.Total;

                foreach (var item in result.Items)
                {
                    indexId++;
                    item.index_id = indexId;
                    itemsGrid.Items.Add(item);
                }

                loadedCount += result.Items.Count;
                // More pages exist while fewer rows were paged in than the capped snapshot total;
                // the scroll handler reads this.
                hasMorePost = loadedCount < pagedTotal;
                setFindCount();

                // On an empty grid, the message says a search is under way if a crawl is running
                // or about to start; otherwise it says nothing was found.
                if (itemsGrid.Items.Count == 0)
                {
                    var crawling = isCrawling() || ((reset && withCrawl) && formData.divar_status);
                    label_message.Text = crawling ? "در حال پیدا کردن ملک ..." : "هیچ ملکی پیدا نشد";
                    messagePanel.Visibility = Visibility.Visible;
                }

                // Hooks the grid's ScrollViewer again, since rebuilding the rows may have changed
                // it.
                AttachScrollViewer();
                if (reset && withCrawl)
                {
                    // The crawl starts only after the first page is shown, and only for a reset
                    // search that asked for it.
                    startCrawl();
                }
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                BugReport.LogError(e);
                MessageBox.Show(e.ToString());
            }
            finally
            {
                // Runs on every path, including the early return for an inactive status, so
                // isLoading is always cleared.
                isLoading = false;
                loadingPanel.Visibility = Visibility.Collapsed;
                loadingMore.Visibility = hasMorePost ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        /// <summary>
        /// The total adds new rows to the paged total. For example, 30 paged rows plus 3 new rows
        /// with pagedTotal 120 show 33 against 123.
        /// </summary>
        protected void setFindCount()
        {
            label_find_count.Text = itemsGrid.Items.Count.ToString("N0") + " از " + (pagedTotal + newCount).ToString("N0");
        }
        /// <summary>
        /// Returns 0 when the table has no rows.
        /// </summary>
        protected static int getMaxId()
        {
            var model = new DivarModel().Query()
            .OrderByDesc("id")
            .FirstOrDefault<DivarModel>();
            return model?.id ?? 0;
        }
        /// <summary>
        /// Skipped while a page is loading or another check runs; such a notification is dropped,
        /// and rows it missed are found by the next check since lastNewId has not moved.
        /// </summary>
        protected async void checkNewItems()
        {
            if (isCheckingNew || isLoading) return;
            isCheckingNew = true;
            try
            {
                var request = formData;
                var typeEstate = typeEstateItems;
                var price = priceFilter;
                // lastNewId is read once. Rows stored while the query runs are picked up by the
                // next event.
                var fromId = lastNewId;

                var items = await Task.Run(() =>
                    getQuery(request, typeEstate, price)
                        .Where("id", ">", fromId)
                        .OrderBy("id")
                        .Get<DivarModel>()
                        .ToList());

                foreach (var item in items)
                {
                    // lastNewId takes the largest id regardless of row order. It also advances for
                    // rows skipped over the limit, so they are not fetched again.
                    if (item.id > lastNewId) lastNewId = item.id;
                    if (newCount >= limitValue) continue;

                    indexId++;
                    item.index_id = indexId;
                    // New rows go to the top. They do not change loadedCount, so later page
                    // offsets stay correct.
                    itemsGrid.Items.Insert(0, item);
                    newCount++;
                }

                if (items.Count > 0)
                {
                    messagePanel.Visibility = Visibility.Collapsed;
                    setFindCount();
                }
            }
            catch (Exception e)
            {
                BugReport.LogError(e);
            }
            finally
            {
                isCheckingNew = false;
            }
        }
        /// <summary>
        /// Any running crawl is stopped first, so at most one loop owns crawlCancellation. A crawl
        /// needs a city and is refused once newCount has reached the limit.
        /// </summary>
        protected void startCrawl()
        {
            stopCrawl();

            if (!formData.estate_city_id.HasValue)
            {
                label_crawl_log.Text = "برای کاوش در دیوار ، استان و شهر را انتخاب کنید";
                return;
            }

            if (newCount >= limitValue)
            {
                label_crawl_log.Text = "به حداکثر تعداد ملک های پیدا شده رسیده است";
                return;
            }

            crawlCancellation = new CancellationTokenSource();
            var token = crawlCancellation.Token;
            var request = formData;
            btn_stop_crawl.Visibility = Visibility.Visible;
            setSearchButtonState(true);
            label_crawl_log.Text = "در حال کاوش در دیوار ...";

            _ = Task.Run(async () =>
            {
                try
                {
                    var loopCrawl = new DivarCrawl();
                    // withPages is true only when nothing was found in the database or as new
                    // rows. It is passed to the first pass only.
                    var withPages = pagedTotal + newCount == 0;
                    bool flagFirst = true;
                    // newCount is raised by checkNewItems as crawled rows arrive, so the loop ends
                    // once the new-row limit is reached. The first pass passes 5 and later passes
                    // pass 1, with a two-second pause between them.
                    while (!token.IsCancellationRequested && newCount < limitValue)
                    {
                        await loopCrawl.loop(request, flagFirst ? 5 : 1, token, flagFirst && withPages);
                        flagFirst = false;
                        if (token.IsCancellationRequested) break;
                        await Task.Delay(2000, token);
                    }
                }
                catch (OperationCanceledException) { }
                catch (Exception e)
                {
                    BugReport.LogError(e);
                }
                finally
                {
                    // Sends the token of this run so onCrawlFinished can tell whether a newer
                    // crawl has replaced it.
                    CoreHelper.ui(() => onCrawlFinished(token));
                }
            });
        }
        /// <summary>
        /// Does nothing if a newer crawl owns crawlCancellation. If stopCrawl already set it to
        /// null, the UI reset repeats harmlessly. The finished text appears only when the loop
        /// ended without cancellation.
        /// </summary>
        protected void onCrawlFinished(CancellationToken token)
        {
            if (crawlCancellation != null && crawlCancellation.Token != token)
            {
                return;
            }
            crawlCancellation = null;
            btn_stop_crawl.Visibility = Visibility.Collapsed;
            setSearchButtonState(false);
            if (!token.IsCancellationRequested)
            {
                label_crawl_log.Text = "کاوش پایان یافت";
            }
            if (itemsGrid.Items.Count == 0)
            {
                label_message.Text = "هیچ ملکی پیدا نشد";
                messagePanel.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Only cancels the token. The background loop stops at its next check, and its
        /// onCrawlFinished then finds the source null.
        /// </summary>
        protected void stopCrawl()
        {
            if (crawlCancellation == null) return;
            try
            {
                crawlCancellation.Cancel();
            }
            catch (Exception e)
            {
                BugReport.LogError(e);
            }
            crawlCancellation = null;
            btn_stop_crawl.Visibility = Visibility.Collapsed;
            setSearchButtonState(false);
        }
        private void btn_stop_crawl_click(object sender, RoutedEventArgs e)
        {
            stopCrawl();
            label_crawl_log.Text = "کاوش متوقف شد";
        }
        /// <summary>
        /// Saves only form_hidden. A full saveSetting is not needed for a visibility change.
        /// </summary>
        private void btn_toggle_form_click(object sender, RoutedEventArgs e)
        {
            if (box_form.Visibility == Visibility.Visible)
            {
                box_form.Visibility = Visibility.Collapsed;
                btn_toggle_form.Content = "نمایش فرم";
            }
            else
            {
                box_form.Visibility = Visibility.Visible;
                btn_toggle_form.Content = "مخفی کردن فرم";
            }
            setting.form_hidden = this.box_form.Visibility != Visibility.Visible;
            setting.save();

        }
        /// <summary>
        /// Runs at ContextIdle so the grid's template ScrollViewer exists when it is looked up. The
        /// handler is removed before it is added, so repeated calls leave one subscription.
        /// </summary>
        private void AttachScrollViewer()
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                var sv = FindVisualChild<ScrollViewer>(itemsGrid);
                if (sv != null)
                {
                    sv.ScrollChanged -= ScrollViewer_ScrollChanged;
                    sv.ScrollChanged += ScrollViewer_ScrollChanged;
                }
            }), System.Windows.Threading.DispatcherPriority.ContextIdle);
        }
        private async void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (isLoading) return;
            ScrollViewer? scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null) { return; }
            // Counts as bottom within 50 pixels of the end. The isLoading check and
            // HandleSearchAsync's own guard keep repeated scroll events from loading the same page
            // twice.
            bool isAtBottom = scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight - 50;
            if (isAtBottom && hasMorePost)
            {
                await HandleSearchAsync(false, true);
            }
        }
        /// <summary>
        /// Depth-first search that returns the first descendant of type T, or null if there is
        /// none.
        /// </summary>
        private static T? FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t) return t;
                T? result = FindVisualChild<T>(child);
                if (result != null) return result;
            }
            return null;
        }
        /// <summary>
        /// Ordered by id, newest first. request_type picks the type column, except presale, which
        /// adds a type2 value instead. Both type2 WhereIn clauses must hold. For example,
        /// residential with an apartment estate type gives (apartment, villa) and (apartment,
        /// temporary-suite-apartment), so only apartment matches. A zero or null field adds no
        /// filter.
        /// </summary>
        public static Query getQuery(CustomerCommunicationModel request, List<string>? typeEstate = null, DivarPriceFilterModel? price = null)
        {
            var query = new DivarModel().Query()
                .OrderByDesc("id");

            string? divarType = null;
            List<string?>? divarType2 = new();

            switch (request.request_type)
            {
                case "mortgage_rent":
                    divarType = "rent";
                    break;
                case "sale":
                    divarType = "sale";
                    break;
                case "presale":
                    divarType2.Add("pre-sell-home");
                    break;
            }

            if (!string.IsNullOrEmpty(divarType))
            {
                query.Where("type", divarType);
            }

            switch (request.request_type2)
            {
                case "residential":
                    divarType2.Add("apartment");
                    divarType2.Add("villa");
                    break;
                case "commercial-property":
                    divarType2.Add("office");
                    divarType2.Add("store");
                    divarType2.Add("industrial-agricultural-property");
                    break;
                case "temporary":
                    divarType2.Add("temporary-suite-apartment");
                    divarType2.Add("industrial-agricultural-property");
                    divarType2.Add("temporary-villa");
                    divarType2.Add("temporary-workspace");
                    break;
            }
            if (divarType2.Count > 0)
            {
                query.WhereIn("type2", divarType2);
            }

            if (typeEstate != null && typeEstate.Count > 0)
            {
                query.WhereIn("type2", typeEstate);
            }

            if (request.estate_state_id.HasValue)
            {
                query.Where("state_id", request.estate_state_id);
            }

            if (request.estate_city_id.HasValue)
            {
                query.Where("city_id", request.estate_city_id);
            }
            if (request.estate_zone_id.HasValue)
            {
                query.Where("zone_id", request.estate_zone_id);
            }

            if (request.estate_estate_area > 0)
            {
                // The two area OR conditions are grouped so they do not combine with the other
                // filters by OR.
                query.Where(q =>
                {
                    q.OrWhere("moterazh", ">=", request.estate_estate_area);
                    q.OrWhere("moterazh_zamin", ">=", request.estate_estate_area);
                    return q;
                });
            }
            if (request.estate_foundation > 0)
            {
                query.Where("moterazh", ">=", request.estate_foundation);
            }

            if (request.estate_number_sleeps > 0)
            {
                query.Where("otagh", ">=", request.estate_number_sleeps);
            }

            if (request.estate_floor > 0)
            {
                query.Where("tabagheh", request.estate_floor);
            }

            // Only the price columns that fit the request type are filtered, matching the boxes
            // handlePriceBoxes shows.
            if (price != null)
            {
                if (request.request_type == "mortgage_rent")
                {
                    whereRange(query, "vadie", price.vadie_min, price.vadie_max);
                    whereRange(query, "monthly_rent", price.monthly_rent_min, price.monthly_rent_max);
                }
                else
                {
                    whereRange(query, "ghimet_kel", price.ghimet_kel_min, price.ghimet_kel_max);
                }
            }

            return query;
        }
        /// <summary>
        /// A null or non-positive bound is skipped, because a lifted comparison with null is false.
        /// For example, min 0 and max 5000 add only column &lt;= 5000.
        /// </summary>
        protected static void whereRange(Query query, string column, long? min, long? max)
        {
            if (min > 0)
                query.Where(column, ">=", min);
            if (max > 0)
                query.Where(column, "<=", max);
        }
        /// <summary>
        /// Maps the selected item's name to type2 values. A missing item or a name outside the four
        /// cases gives an empty list, and getQuery then adds no estate-type filter.
        /// </summary>
        protected static List<string> getTypeEstateItems(EstateEnumItemModel? typeEstate)
        {
            var result = new List<string>();
            if (typeEstate == null)
            {
                return result;
            }
            switch (typeEstate.name)
            {
                case "آپارتمان":
                    result.Add("apartment");
                    result.Add("temporary-suite-apartment");
                    break;
                case "ویلایی":
                    result.Add("villa");
                    result.Add("temporary-villa");
                    break;
                case "اداری":
                    result.Add("office");
                    result.Add("temporary-workspace");
                    break;
                case "تجاری":
                    result.Add("store");
                    result.Add("old-house");
                    break;
            }
            return result;
        }
    }
}
