/*
 * Picker dialog that lists the BandSystemVar entries BandSystem.vars returns for a system key and
 * template type, filtered by a case-insensitive substring search on label. Either a row's button
 * or a double-click on the grid passes the chosen entry to callBackSelect and closes the dialog.
 */
using DalraVan.Modules.EmailTemplate.Classes;
using HandyControl.Interactivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalraVan.Modules.EmailTemplate.Views.Template
{
    public partial class BandSystemVarForm : Border
    {
        public Action<BandSystemVar> callBackSelect;
        /// <summary>
        /// Full unfiltered list; every search filters from this, and clearing the search restores
        /// it.
        /// </summary>
        protected List<BandSystemVar> allVars = new List<BandSystemVar>();

        public BandSystemVarForm(string systemKey, string templateType)
        {
            InitializeComponent();
            allVars = BandSystem.vars(systemKey, templateType);
            grid_vars.ItemsSource = allVars;
        }

        private void input_search_changed(object sender, TextChangedEventArgs e)
        {
            // Guards against the handler running before grid_vars exists.
            if (grid_vars == null) return;
            string search = input_search.Text != null ? input_search.Text.Trim() : "";
            if (search == "")
            {
                grid_vars.ItemsSource = allVars;
            }
            else
            {
                // Example: search "ab" keeps labels "Cab" and "ABC", since case is ignored.
                grid_vars.ItemsSource = allVars.Where(q => q.label.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            }
        }

        private void btn_select_click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            select(btn?.DataContext as BandSystemVar);
        }

        private void grid_vars_double_click(object sender, MouseButtonEventArgs e)
        {
            select(grid_vars.SelectedItem as BandSystemVar);
        }

        protected void select(BandSystemVar item)
        {
            // A double-click with no selected row gives null, which is ignored and leaves the
            // dialog open.
            if (item == null) return;
            if (callBackSelect != null)
            {
                callBackSelect(item);
            }
            ControlCommands.Close.Execute(this, this);
        }
    }
}
