/*
 * Shows estate records in a paged or full grid, filtered by the search criteria kept in the static
 * EstateSearchModel.formData, so the criteria survive between instances of this page. refreshGrid
 * builds one SqlKata query that joins owner, zone, category, enum item and user tables. In network
 * mode it limits rows to what the current user may see and pages them, then fills other display
 * names with batched lookups and restores the scroll position. The scroll position is kept in
 * static fields: captureScroll records it when the page unloads, saveScroll marks it for reuse,
 * and restoreScroll applies it once after the next refresh. Toolbar handlers return early when
 * PermissionHelper.canMessage returns true, then open dialogs; some pass callbacks that reload the
 * grid or the category list.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Views.EstateCat;
using DalraVan.Modules.Estate.Views.Estate;
using DalraVan.Modules.Estate.Views.Group;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Views.SocialNetwork;
using DalraVan.Modules.License.Helper;
using DalraVan.Modules.Permission.Classes;
using HandyControl.Controls;
using HandyControl.Data;
using SqlKata.Execution;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SourceChord.GridExtra;
using WpfToolkit.Controls;
using DalraVan.Modules.Core;
using DalraVan.Modules.Zone.Model;
using System.Collections.Generic;
using System.Linq;
using DalraVan.Modules.Login.Model;
using DalraVan.Modules.Estate.ModelView;
using DalraVan.Modules.Setting.Model;
using PageData = DalraVan.Modules.Estate.ModelView.EstateFormIndexModel;

namespace DalraVan.Modules.Estate.Views
{
    public partial class EstateIndex : Page
    {
        /// <summary>
        /// Set in the constructor, so it points to the most recently built instance of this page.
        /// </summary>
        public static EstateIndex selfPage;
        /// <summary>
        /// Written by captureScroll each time the page unloads; it is static so the value outlives
        /// the page instance.
        /// </summary>
        protected static double? lastScrollOffset;
        /// <summary>
        /// Holds a value only after saveScroll copies lastScrollOffset into it; restoreScroll
        /// applies it once and sets it back to null.
        /// </summary>
        protected static double? savedScrollOffset;
        protected bool isFirstLoadGrid = true;
        protected IEnumerable<EstateModel> estateItems = new List<EstateModel>();
        protected EstateEnumGroupModel newGroup = new EstateEnumGroupModel();
        protected IEnumerable<EstateEnumItemModel> estateEnumItems = new List<EstateEnumItemModel>();
        protected IEnumerable<EstateEnumGroupModel> estateEnumGroups = new List<EstateEnumGroupModel>();
        public EstateIndex()
        {
            InitializeComponent();
            selfPage = this;
            // Records the grid's vertical offset whenever the page leaves the visual tree, so a
            // later saveScroll has a value to copy.
            this.Unloaded += captureScroll;
            // The page binds to the shared static search form rather than its own copy, so search
            // inputs keep their values across navigations.
            this.DataContext = EstateSearchModel.formData;
            CoreHelper.taskUi(refreshGrid);
            CoreHelper.taskUi(setInputs);

            // All three price boxes start hidden; estate_direction_type_change shows the one that
            // matches the chosen deal type.
            box_mortgagerent_mortgage_amount.Visibility = Visibility.Collapsed;
            box_sale_selling_price.Visibility = Visibility.Collapsed;
            box_presale.Visibility = Visibility.Collapsed;
        }
        protected void setInputs()
        {
            // All enum groups and items are loaded once, so setComboBoxItems can filter them in
            // memory; both must be loaded before any call to it.
            estateEnumGroups = newGroup.Query().Get<EstateEnumGroupModel>();
            estateEnumItems = (new EstateEnumItemModel()).Query().Get<EstateEnumItemModel>();

            setComboBoxItems(input_type_estate, "type_estate");
            refreshEstateCat();
        }
        public void refreshEstateCat()
        {
            // Adds an unsaved entry at the front that serves as the "all" choice in the category
            // filter.
            input_estate_cat.ItemsSource = (new EstateCatModel()).Query().Get<EstateCatModel>().Prepend(new EstateCatModel()
            {
                name = "همه",
                color = "#DCF1F8"
            });
        }
        protected void setComboBoxItems(System.Windows.Controls.ComboBox comboBox, string key)
        {
            // A group with this key must exist, because group.id is read on the next line without
            // a null check.
            var group = estateEnumGroups.FirstOrDefault(i => i.key == key);
            comboBox.ItemsSource = estateEnumItems.Where(i => i.group_id == group.id).ToList().Prepend(new EstateEnumItemModel()
            {
                name = "همه"
            });
        }
        public void refreshGrid()
        {
            // Reassigned on each refresh, so the page stays bound to the shared form even if it
            // was replaced elsewhere.
            DataContext = EstateSearchModel.formData;
            var modeEstate = new EstateModel();
            var modeOwner = new EstateOwnerModel();
            var modeZone = new ZoneModel();
            var modeCat = new EstateCatModel();
            var modeEnumItem = new EstateEnumItemModel();
            var modeUser = new UserModel();

            // Takes every estate column plus aliased columns from the joined tables; the aliases
            // are the column names the rows are mapped onto PageData properties by.
            var columns = new System.Collections.Generic.List<string>
            {
                modeEstate.table + ".*",
                modeOwner.table + ".name as owner_name",
                modeOwner.table + ".mobile as owner_mobile",
                modeOwner.table + ".tel as owner_tel",
                modeZone.table + ".name as zone_name",
                modeZone.table + ".custom_name as zone_custom_name",
                modeCat.table + ".color as cat_color",
                modeCat.table + ".name as cat_name",
                modeEnumItem.table + ".name as estate_type_estate_name",
                modeUser.table + ".full_name as by_user_full_name"
            };
            // Newest estates come first. Left joins keep estates whose owner, zone, category, type
            // or user is missing; the joined columns are then null.
            var que = modeEstate
            .Query()
            .OrderByDesc(modeEstate.table + ".id")
            .LeftJoin(modeOwner.table, q => q.On(modeOwner.table + ".id", modeEstate.table + ".owner_id", "="))
            .LeftJoin(modeZone.table, q => q.On(modeZone.table + ".id", modeEstate.table + ".estate_zone_id", "="))
            .LeftJoin(modeCat.table, q => q.On(modeCat.table + ".id", modeEstate.table + ".cat_id", "="))
            .LeftJoin(modeEnumItem.table, q => q.On(modeEnumItem.table + ".id", modeEstate.table + ".estate_type_estate_id", "="))
            .LeftJoin(modeUser.table, q => q.On(modeUser.table + ".id", modeEstate.table + ".user_id", "="))
            .When(true, q => EstateSearchModel.formData.query(q))
                .When(
                    DB.isNetwork && SettingModel.getBool("share_data"),
                    q => q.Where(qb =>
                    {
                        // This restriction applies only on a network database with the share_data
                        // setting on. Role id 0 adds no conditions and sees every estate.
                        if (global::Modules.Login.Auth.user().role_id == 0)
                            return qb;
                        else
                        {
                            // The three OR conditions are grouped inside one nested Where, so they
                            // are ANDed with the search filters as a unit. A row passes if the
                            // estate is shared with the user, its category is shared with the
                            // user, or the user created it.
                            qb.OrWhereIn(modeEstate.table + ".id", (new EstateShareModel()).Query()
                                                                                    .Where("user_id", global::Modules.Login.Auth.userId)
                                                                                    .Select("estate_id"));
                            qb.OrWhereIn(modeEstate.table + ".cat_id", (new EstateCatShareModel()).Query()
                                                                                          .Where("user_id", global::Modules.Login.Auth.userId)
                                                                                          .Select("cat_id"));
                            qb.OrWhere(modeEstate.table + ".user_id", global::Modules.Login.Auth.userId);
                            return qb;
                        }
                    }))
            .Select(columns);

            // A network database gets 50 rows per page, using formData.currentPage. Otherwise
            // every matching row is loaded and the pager is left alone.
            if (DB.isNetwork)
            {
                box_page.Visibility = Visibility.Visible;
                var data = que.Paginate<PageData>(EstateSearchModel.formData.currentPage, 50);
                // The pager is synced to the result, so its page count and index match what the
                // query returned.
                box_page.MaxPageCount = data.TotalPages;
                box_page.PageIndex = data.Page;
                fillRelationNames(data.List);
                itemsGrid.ItemsSource = data.List;
                // The SqlKata pagination Count is the total number of matching rows across all
                // pages, not only the 50 shown.
                label_total.Content = "تعداد: " + data.Count.ToString();

                // Each new page starts at the top. A pending saved offset can still override this
                // through restoreScroll below.
                var innerScrollViewer = FindVisualChild<System.Windows.Controls.ScrollViewer>(itemsGrid);
                if (innerScrollViewer != null)
                    innerScrollViewer.ScrollToTop();

            }
            else
            {
                var data = que.Get<PageData>().ToList();
                fillRelationNames(data);
                itemsGrid.ItemsSource = data;
                label_total.Content = "تعداد: " + data.Count().ToString();
            }

            // Runs after both branches, so a saved offset is restored in paged and unpaged modes
            // alike.
            restoreScroll();

        }
        /// <summary>
        /// Marks the offset recorded at the last unload for use by the next restoreScroll.
        /// </summary>
        public static void saveScroll() => savedScrollOffset = lastScrollOffset;

        protected void captureScroll(object sender, RoutedEventArgs e)
        {
            // The ScrollViewer sits inside the DataGrid's template; if the template has no such
            // child yet, nothing is recorded.
            var sv = FindVisualChild<System.Windows.Controls.ScrollViewer>(itemsGrid);
            if (sv != null)
                lastScrollOffset = sv.VerticalOffset;
        }

        protected void restoreScroll()
        {
            // Does nothing unless saveScroll has marked an offset.
            if (savedScrollOffset == null) return;
            // user navigate to another page AFTER refreshGrid returned
            if (Router.currentPage != this) return;
            // apply checks savedScrollOffset again because it runs later on the dispatcher.
            // Clearing it afterwards makes the offset apply only once.
            System.Action apply = () =>
            {
                var sv = FindVisualChild<System.Windows.Controls.ScrollViewer>(itemsGrid);
                if (sv == null || savedScrollOffset == null) return;
                sv.ScrollToVerticalOffset((double)savedScrollOffset);
                savedScrollOffset = null;
            };

            // When loaded, the scroll runs at Loaded priority, after the new ItemsSource has been
            // laid out. Otherwise it waits for the page's Loaded event.
            if (IsLoaded)
            {
                Dispatcher.BeginInvoke(apply,System.Windows.Threading.DispatcherPriority.Loaded);
            }
            else
            {
                // The handler is declared as null first so the lambda can refer to itself and
                // unsubscribe, which makes it run only once.
                RoutedEventHandler onLoaded = null;
                onLoaded = (sender, e) =>
                {
                    Loaded -= onLoaded;
                    Dispatcher.BeginInvoke(apply,System.Windows.Threading.DispatcherPriority.Loaded);
                };
                Loaded += onLoaded;
            }
        }

        /// <summary>
        /// Resolves names that the main query does not join, such as floor, direction, building
        /// condition, document type and city. It runs at most one enum query and one zone query,
        /// and only for columns the grid shows. Example: visible floor ids 5, 5 and 7 give ids [5,
        /// 7] and a single WhereIn query.
        /// </summary>
        protected void fillRelationNames(IEnumerable<PageData> items)
        {
            var enumFields = EstateGridFields.isVisible("estate_floor")
                         || EstateGridFields.isVisible("estate_direction")
                         || EstateGridFields.isVisible("estate_condition_building")
                         || EstateGridFields.isVisible("sale_type_document");

            if (enumFields)
            {
                var ids = new System.Collections.Generic.List<int>();
                foreach (var item in items)
                {
                    if (EstateGridFields.isVisible("estate_floor")) addRelationId(ids, item.estate_floor_id);
                    if (EstateGridFields.isVisible("estate_direction")) addRelationId(ids, item.estate_direction_id);
                    if (EstateGridFields.isVisible("estate_condition_building")) addRelationId(ids, item.estate_condition_building_id);
                    if (EstateGridFields.isVisible("sale_type_document")) addRelationId(ids, item.sale_type_document_id);
                }
                if (ids.Count > 0)
                {
                    // All four names are then set on every row, even for hidden columns; ids that
                    // were not fetched resolve to null through relationName.
                    var enumItems = (new EstateEnumItemModel()).Query().WhereIn("id", ids).Get<EstateEnumItemModel>().ToList();
                    foreach (var item in items)
                    {
                        item.estate_floor_name = relationName(enumItems, item.estate_floor_id);
                        item.estate_direction_name = relationName(enumItems, item.estate_direction_id);
                        item.estate_condition_building_name = relationName(enumItems, item.estate_condition_building_id);
                        item.sale_type_document_name = relationName(enumItems, item.sale_type_document_id);
                    }
                }
            }

            // The city lookup is separate from the enum lookup. It stops early when the city
            // column is hidden or no row has a city id, and uses the zone's display_name.
            if (!EstateGridFields.isVisible("estate_city")) return;
            var cityIds = new System.Collections.Generic.List<int>();
            foreach (var item in items) addRelationId(cityIds, item.estate_city_id);
            if (cityIds.Count == 0) return;
            var zones = (new ZoneModel()).Query().WhereIn("id", cityIds).Get<ZoneModel>().ToList();
            foreach (var item in items)
            {
                var zone = zones.FirstOrDefault(q => q.id == item.estate_city_id);
                item.estate_city_name = zone?.display_name;
            }
        }
        /// <summary>
        /// Skips null, 0 (no relation) and ids already present, so the WhereIn list holds distinct,
        /// real ids.
        /// </summary>
        protected static void addRelationId(System.Collections.Generic.List<int> ids, int? id)
        {
            if (id == null || id == 0 || ids.Contains((int)id)) return;
            ids.Add((int)id);
        }

        /// <summary>
        /// Returns null for a missing or 0 id, or for an id that is not among the fetched items.
        /// </summary>
        protected static string relationName(System.Collections.Generic.List<EstateEnumItemModel> items, int? id)
        {
            if (id == null || id == 0) return null;
            var item = items.FirstOrDefault(q => q.id == id);
            return item?.name;
        }

        /// <summary>
        /// Searches depth-first and returns the first match in child order, going into a child's
        /// descendants before its later siblings; returns null when none is found.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T typed) return typed;
                var found = FindVisualChild<T>(child);
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>
        /// e.Info is the chosen page number. It is stored in the shared form so a later refresh
        /// stays on that page.
        /// </summary>
        private void page_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            EstateSearchModel.formData.currentPage = e.Info;
            this.refreshGrid();
        }

        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            // canMessage returning true means the action is blocked, so the handler stops.
            if (PermissionHelper.canMessage("Estate.Create"))
                return;
            Router.Navigate(new EstateForm());
        }

        private void btn_edit_enums_click(object sender, RoutedEventArgs e)
        {
            if (PermissionHelper.canMessage("Estate.Enums"))
                return;
            var enumGroup = new EstateGroupIndex();
            HandyControl.Controls.Dialog.Show(enumGroup);
        }

        private void btn_search_click(object sender, RoutedEventArgs e)
        {
            var editForm = new EstateSearch();
            // The grid is reloaded after the search dialog closes, using whatever criteria it left
            // in formData.
            editForm.callbackClose = () => this.refreshGrid();
            HandyControl.Controls.Dialog.Show(editForm);
        }

        private void btn_refresh_grid_click(object sender, RoutedEventArgs e)
        {
            // Each refresh starts from page 1 on the advanced criteria. Non-empty quick-search
            // text switches the tab to "id" or "owner" when the search-by option matches one of
            // the two labels; any other option keeps "advanced".
            EstateSearchModel.formData.searchByTab = "advanced";
            EstateSearchModel.formData.currentPage = 1;

            if (!string.IsNullOrEmpty(input_search.Text))
            {
                switch (input_search_by.Text)
                {
                    case "جستجو با کد ملک":
                        EstateSearchModel.formData.searchByTab = "id";
                        EstateSearchModel.formData.estate_id = input_search.Text;
                        break;
                    case "جستجو با مالک":
                        EstateSearchModel.formData.searchByTab = "owner";
                        EstateSearchModel.formData.owner_full = input_search.Text;
                        break;
                }
            }

            CoreHelper.taskUi(refreshGrid);
        }

        private void estate_direction_type_change(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Guards against the event firing while InitializeComponent is still loading, before
            // this named element is connected.
            if (box_mortgagerent_mortgage_amount == null)
                return;
            // Hides all boxes, then shows only the one for "sale", "mortgage_rent" or "presale";
            // any other value leaves all three hidden.
            box_mortgagerent_mortgage_amount.Visibility = Visibility.Collapsed;
            box_sale_selling_price.Visibility = Visibility.Collapsed;
            box_presale.Visibility = Visibility.Collapsed;
            var type = EstateSearchModel.formData.estate_direction_type;
            if (type == "sale")
            {
                box_sale_selling_price.Visibility = Visibility.Visible;
            }
            if (type == "mortgage_rent")
            {
                box_mortgagerent_mortgage_amount.Visibility = Visibility.Visible;
            }
            if (type == "presale")
            {
                box_presale.Visibility = Visibility.Visible;
            }
        }

        private void btn_cat_click(object sender, RoutedEventArgs e)
        {
            if (PermissionHelper.canMessage("Estate.Cat"))
                return;
            var editForm = new EstateCatIndex();
            // Reloads only the category combo after the category dialog closes, since categories
            // may have been edited there.
            editForm.callbackClose = () => this.refreshEstateCat();
            HandyControl.Controls.Dialog.Show(editForm);
        }

        private void btn_SocialNetwork_click(object sender, RoutedEventArgs e)
        {
            // Closes the popup first, so it is gone even when the permission or license check
            // stops the action.
            CoreHelper.closePopup(sender as System.Windows.Controls.Button);
            if (PermissionHelper.canMessage("Estate.SocialNetwork"))
                return;
            // The social network dialog also needs the "pro" license.
            if (LicenseHelper.canAccess("pro") == false)
            {
                MessageBoxC.Show("لطفا نسخه پیشرفته رو تهیه کنید");
                return;
            }
            var view = new SocialNetworkIndex();
            HandyControl.Controls.Dialog.Show(view);
        }

        private void btn_grid_fields_click(object sender, RoutedEventArgs e)
        {
            if (PermissionHelper.canMessage("Estate.GridFields"))
                return;
            var view = new EstateGridFieldsForm();
            // Reloads the grid after the field settings change, so fillRelationNames runs again
            // against the new column visibility.
            view.callbackClose = () => this.refreshGrid();
            HandyControl.Controls.Dialog.Show(view);
        }

        private void btn_customer_list_click(object sender, RoutedEventArgs e)
        {
            if (PermissionHelper.canMessage("Estate.CustomerList"))
                return;
            HandyControl.Controls.Dialog.Show(new EstateCustomerList());
        }

        private void btn_item_print_a4_click(object sender, RoutedEventArgs e)
        {
            // Casting rows to EstateModel depends on the row model being an EstateModel. In
            // network mode only the current page's rows can be selected.
            var items = itemsGrid.Items.Cast<EstateFormIndexModel>()
                               .Where(a => a.isSelected)
                               .ToList().Cast<EstateModel>().ToList();
            if (items.Count == 0)
                MessageBoxC.ShowOk("لطفا رکورد های مدنظر خود را انتخاب کنید");
            else
                new PrintEstate().print(items, "a4");
        }
        private void btn_item_print_a5_click(object sender, RoutedEventArgs e)
        {
            var items = itemsGrid.Items.Cast<EstateFormIndexModel>()
                               .Where(a => a.isSelected)
                               .ToList().Cast<EstateModel>().ToList();
            if (items.Count == 0)
                MessageBoxC.ShowOk("لطفا رکورد های مدنظر خود را انتخاب کنید");
            else
                new PrintEstate().print(items, "a5");
        }

        /// <summary>
        /// Unchecks FilterButton, then checks selection, license and permission in that order. It
        /// returns null after showing a message when any check fails. Each selected estate is
        /// reloaded from the database by id, and ids that are no longer found are dropped.
        /// </summary>
        private System.Collections.Generic.List<DalraVan.Modules.Estate.Model.Estate.EstateModel> selectedEstatesForSend(string permission)
        {
            FilterButton.IsChecked = false;
            var items = itemsGrid.Items.Cast<DalraVan.Modules.Estate.ModelView.EstateFormIndexModel>()
                               .Where(a => a.isSelected)
                               .ToList();
            if (items.Count == 0)
            {
                MessageBoxC.ShowOk("لطفا رکورد های مدنظر خود را انتخاب کنید");
                return null;
            }
            if (!LicenseHelper.canAccess("pro"))
            {
                MessageBoxC.Show("لطفا نسخه پیشرفته رو تهیه کنید");
                return null;
            }
            if (PermissionHelper.canMessage(permission))
                return null;

            return items.Select(i => (new DalraVan.Modules.Estate.Model.Estate.EstateModel()).find<DalraVan.Modules.Estate.Model.Estate.EstateModel>(i.id))
                 .Where(i => i != null).ToList();
        }

        private void btn_selected_telegram_click(object sender, RoutedEventArgs e)
        {
            // The dialog opens only when the helper returned a non-empty list.
            var items = selectedEstatesForSend("Estate.SendTelegram");
            if (items != null && items.Count > 0)
                HandyControl.Controls.Dialog.Show(new Estate.EstateTelegram(items));
        }

        private void btn_selected_sms_click(object sender, RoutedEventArgs e)
        {
            var items = selectedEstatesForSend("Estate.SendSms");
            if (items != null && items.Count > 0)
                HandyControl.Controls.Dialog.Show(new Estate.EstateSms(items));
        }

        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            CoreHelper.closePopup(sender as System.Windows.Controls.Button);

            // Nothing is deleted unless the user confirms with Yes.
            var q = HandyControl.Controls.MessageBox.Show("آیا از حذف این ملک (ها) مطمئن هستید", "حذف ملک (ها)", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (q != MessageBoxResult.Yes)
                return;

            // The selection is copied to a list before deleting. Each row is checked against its
            // own user_id, and rows without delete permission are skipped without a message.
            foreach (var item in itemsGrid.Items.Cast<EstateFormIndexModel>().Where(a => a.isSelected).ToList())
            {
                if (PermissionHelper.can("Estate.Delete", item.user_id))
                {
                    item.delete();
                }
            }
            // Reloads the grid whether or not any row was deleted.
            refreshGrid();
        }

        /// <summary>
        /// Toggles independently of manual selection: the first click selects every row in the
        /// grid, the next clears them all.
        /// </summary>
        private bool flagAllSelect = false;
        private void btn_select_all_row_click(object sender, RoutedEventArgs e)
        {
            flagAllSelect = !flagAllSelect;
            foreach (var row in itemsGrid.Items)
            {
                var item = (EstateFormIndexModel)row;
                item.isSelected = flagAllSelect;
            }
        }
    }
}
