/*
 * Manages the neighbourhoods shown under each city. The state list holds zones with no parent,
 * picking a state lists its child cities, and picking a city loads that city's children into the
 * grid. Changes to is_show stay in memory until saveItems writes every loaded row. That happens
 * before the grid is cleared or reloaded, and when the form is confirmed. A header check box
 * mirrors all rows and can set them at once.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Zone.Model;
using HandyControl.Controls;
using HandyControl.Interactivity;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Zone.Views
{
    /// <summary>
    /// Interaction logic for ZoneIndex.xaml
    /// </summary>
    public partial class ZoneIndex : Border
    {
        public Action callbackClose;
        //list 
        public ObservableCollection<ZoneModel> items { get; } = new ObservableCollection<ZoneModel>();
        /// <summary>
        /// True only while renderAllState sets the header check box, so input_all_changed ignores
        /// that programmatic change.
        /// </summary>
        protected bool flagAll = false;
        public ZoneIndex()
        {
            InitializeComponent();

            list_items.ItemsSource = this.items;
            input_state.ItemsSource = new ZoneModel().Query()
                .WhereNull("parent_id")
                .Get<ZoneModel>();
        }

        private void state_selected(object sender, SelectionChangedEventArgs e)
        {
            // Rows are written before the grid is cleared, or toggles made for the previous city
            // would be lost.
            saveItems();
            var sel = input_state.SelectedItem as ZoneModel;
            input_city.ItemsSource = sel == null ? new List<ZoneModel>() : sel.items();
            items.Clear();
            renderAllState();
        }

        private void city_selected(object sender, SelectionChangedEventArgs e)
        {
            refreshGrid();
        }

        public void refreshGrid()
        {
            // items() builds fresh objects from the database, so unsaved toggles on the current
            // rows must be written first.
            saveItems();
            items.Clear();
            var sel = input_city.SelectedItem as ZoneModel;
            if (sel == null)
            {
                renderAllState();
                return;
            }

            foreach (var item in sel.items())
            {
                this.items.Add(item);
            }
            renderAllState();
        }

        protected void renderAllState()
        {
            flagAll = true;
            // An empty grid leaves the header unchecked. Otherwise it is checked only if every row
            // is shown; for example, three rows with one hidden give false.
            input_all.IsChecked = items.Count == 0 ? false : items.All(q => q.is_show);
            flagAll = false;
        }

        private void input_all_changed(object sender, RoutedEventArgs e)
        {
            // A null value is the indeterminate state, and it changes no rows.
            if (flagAll || !input_all.IsChecked.HasValue) return;
            bool state = input_all.IsChecked.Value;
            foreach (var item in items)
            {
                item.is_show = state;
            }
        }

        private void btn_new_click(object sender, RoutedEventArgs e)
        {
            var sel = input_city.SelectedItem as ZoneModel;
            if (sel == null)
            {
                MessageBoxC.Show("ابتدا استان و شهر را انتخاب کنید");
                return;
            }
            var frm = new FormZone(sel);
            // refreshGrid saves the current rows and then reloads them, so the newly saved zone
            // appears in the grid.
            frm.callbackClose = refreshGrid;
            HandyControl.Controls.Dialog.Show(frm);
        }

        private void btn_item_del_click(object sender, RoutedEventArgs e)
        {
            var button = (sender as System.Windows.Controls.Button);
            var zoneItem = button.DataContext as ZoneModel;
            if (zoneItem == null) return;

            // Only zones created through FormZone can be deleted, since FormZone sets is_custom on
            // every new row.
            if (!zoneItem.is_custom)
            {
                MessageBoxC.Show($"فقط محله هایی که خودتان اضافه کرده اید قابل حذف هستند");
                return;
            }

            MessageBoxResult result = HandyControl.Controls.MessageBox.Show($"آیا از حذف این محله مطمئن هستید ({zoneItem.display_name})", "حذف محله", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            zoneItem.delete();
            this.items.Remove(zoneItem);
            // The header is recomputed because the removed row may have been the only hidden one.
            renderAllState();
        }

        protected void saveItems()
        {
            foreach (var item in this.items)
            {
                item.save<ZoneModel>();
            }
        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            saveItems();
            // رفرش کردن دیتاگرید
            if (callbackClose != null)
                callbackClose();
            ControlCommands.Close.Execute(this, this);
        }

    }
}
