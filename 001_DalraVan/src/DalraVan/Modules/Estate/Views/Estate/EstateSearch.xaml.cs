/*
 * Provides a search dialog whose inputs bind to one static EstateSearchModel, so choices survive
 * when the dialog is closed and opened again. The constructor takes the current
 * EstateSearchModel.formData as its DataContext. setInputs then fills the lists from the database
 * and restores the extra-fields section and the selected tab from that saved state. Radio and tab
 * handlers write each choice back into formData, and picking a state or city refills the next list
 * down. Reset swaps in a fresh model and reopens the dialog; search moves to the first page and
 * hands control to callbackClose.
 */
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Login;
using DalraVan.Modules.Zone.Model;
using HandyControl.Controls;
using HandyControl.Interactivity;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static Modules.Login.Auth;

namespace DalraVan.Modules.Estate.Views.Estate
{
    public partial class EstateSearch : Border
    {
        /// <summary>
        /// Set by whoever shows the dialog; btn_search calls it without a null check once the
        /// dialog has closed.
        /// </summary>
        public Action callbackClose;
        /// <summary>
        /// Holds whatever EstateSearchModel.formData pointed to at construction, so after a reset
        /// only a newly built dialog sees the new instance.
        /// </summary>
        public static EstateSearchModel formData;

        protected EstateEnumGroupModel newGroup = new EstateEnumGroupModel();
        protected IEnumerable<EstateEnumGroupModel> estateEnumGroups = new List<EstateEnumGroupModel>();
        protected IEnumerable<EstateEnumItemModel> estateEnumItems = new List<EstateEnumItemModel>();
        public EstateSearch()
        {
            this.InitializeComponent();
            // The direction tabs are switched in code by GdirectionChange rather than by clicking
            // tab headers.
            GdirectionTabs.Style = (Style)FindResource("HideTabsStyle");
            formData = EstateSearchModel.formData;
            DataContext = formData;
            setInputs();
        }

        private void GdirectionChange(object sender, RoutedEventArgs e)
        {
            var radioButton = sender as RadioButton;

            // Unchecked radio buttons raise this handler too, so only the newly checked one goes
            // on; a null sender also returns here because its Content test is null.
            if (radioButton?.IsChecked == false || radioButton?.Content is null)
            {
                return;
            }

            var header = radioButton.Content.ToString();
            // The tab whose header text equals the button's content is selected, for example a
            // button with content "X" selects the tab with header "X".
            var targetTab =
                GdirectionTabs.Items
                                .Cast<HandyControl.Controls.TabItem>()
                                .FirstOrDefault(item => item.Header.ToString() == header);

            // The Tag is stored even when no tab matches, so the filter value does not depend on a
            // tab existing.
            formData.estate_direction_type = radioButton.Tag.ToString();

            if (targetTab != null)
            {
                GdirectionTabs.SelectedItem = targetTab;
            }
        }

        private void ArchivedChange(object sender, RoutedEventArgs e)
        {
            var radioButton = sender as RadioButton;

            if (radioButton?.IsChecked == false || radioButton?.Content is null)
            {
                return;
            }

            formData.archived = radioButton.Tag.ToString();
        }

        protected void setInputs()
        {
            // Every enum group and item is loaded once here; setComboBoxItems then filters them in
            // memory for each key.
            estateEnumGroups = newGroup.Query().Get<EstateEnumGroupModel>();
            estateEnumItems = new EstateEnumItemModel().Query().Get<EstateEnumItemModel>();
            setComboBoxItems(input_condition_building, "condition_building");
            setComboBoxItems(input_type_estate, "type_estate");
            setComboBoxItems(input_direction, "direction");
            setComboBoxItems(input_view, "view");
            setComboBoxItems(input_floor_covering, "floor_covering");
            setComboBoxItems(input_kitchen_service, "kitchen_service");
            setComboBoxItems(input_tel, "tel");
            setComboBoxItems(input_wall, "wall");
            setComboBoxItems(input_selling_type_document, "selling_type_document");
            setComboBoxItems(input_selling_price_per_meter_based_on, "selling_price_per_meter_based_on");
            // An extra item with a fixed name and no other values is placed first to stand for no
            // category filter.
            input_cat.ItemsSource = new EstateCatModel().Query().Get<EstateCatModel>().Prepend(new EstateCatModel { name = "همه" });

            // Only zones with no parent_id are offered as states; cities are loaded later in
            // state_selected.
            input_state.ItemsSource = new ZoneModel().Query().WhereNull("parent_id").Get<ZoneModel>();

            // Collapsed by default and expanded only when the saved state asks for it, so a
            // reopened dialog looks as it did before.
            box_advancedMoreItems.Visibility = Visibility.Collapsed;
            box_btn_advanced_more.Visibility = Visibility.Visible;

            if (formData.advancedMoreItems)
            {
                box_advancedMoreItems.Visibility = Visibility.Visible;
                box_btn_advanced_more.Visibility = Visibility.Collapsed;
            }

            // Tabs are matched by Tag against the saved key; when nothing matches, the first tab's
            // Tag is saved instead, so searchByTab always holds the key of an existing tab.
            var targetTab =
                searchByTabs.Items
                                .Cast<HandyControl.Controls.TabItem>()
                                .FirstOrDefault(item => (string)item.Tag == formData.searchByTab);

            if (targetTab != null)
            {
                searchByTabs.SelectedItem = targetTab;
            }
            else
            {
                formData.searchByTab = searchByTabs.Items.Cast<HandyControl.Controls.TabItem>().First().Tag.ToString();
            }
        }

        protected void setComboBoxItems(System.Windows.Controls.ComboBox comboBox, string key)
        {
            // Every key passed in must exist among the groups, or group is null and the next line
            // throws.
            var group = estateEnumGroups.FirstOrDefault(i => i.key == key);
            comboBox.ItemsSource = estateEnumItems.Where(i => i.group_id == group.id).ToList().Prepend(new EstateEnumItemModel { name = "همه" });
        }

        private void state_selected(object sender, SelectionChangedEventArgs e)
        {
            // Reads the bound model property rather than the control; with no state chosen, the
            // city list is left as it was.
            var sel = formData.estate_state;
            if (sel is null)
            {
                return;
            }

            input_city.ItemsSource = sel.items();
        }

        private void city_selected(object sender, SelectionChangedEventArgs e)
        {
            if (input_city.SelectedItem is not ZoneModel sel)
            {
                return;
            }

            input_zone.ItemsSource = sel.activeItems(null);
        }

        private void btn_reset_form(object sender, RoutedEventArgs e)
        {
            // The new instance is picked up through EstateSearchModel.formData when the dialog is
            // constructed, so the current one is closed and a fresh one is shown with the same
            // callback.
            EstateSearchModel.formData = new EstateSearchModel();

            ControlCommands.Close.Execute(this, this);
            var views = new EstateSearch();
            views.callbackClose = this.callbackClose;
            Dialog.Show(views);
        }

        private void btn_search(object sender, RoutedEventArgs e)
        {
            ControlCommands.Close.Execute(this, this);
            // Resets paging so that changed filters start from the first result page.
            EstateSearchModel.formData.currentPage = 1;
            callbackClose();
        }

        private void searchByChange(object sender, SelectionChangedEventArgs e)
        {
            var tab = sender as System.Windows.Controls.TabControl;
            var selectedItem = (System.Windows.Controls.TabItem)tab.SelectedItem;
            // Tabs without a Tag leave the saved tab unchanged.
            if (selectedItem.Tag == null)
            {
                return;
            }

            formData.searchByTab = selectedItem.Tag.ToString();
        }

        private void btn_advanced_more(object sender, RoutedEventArgs e)
        {
            // Nothing in the dialog collapses this section again; the flag keeps it expanded on
            // later openings.
            formData.advancedMoreItems = true;
            box_advancedMoreItems.Visibility = Visibility.Visible;
            box_btn_advanced_more.Visibility = Visibility.Collapsed;
        }
    }
}
