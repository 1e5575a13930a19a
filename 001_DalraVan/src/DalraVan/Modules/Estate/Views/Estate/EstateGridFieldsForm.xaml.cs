/*
 * Presents a checklist of grid fields with a select-all box and hands the whole list to a save
 * action when confirmed. The parameterless constructor loads the fields with their current state
 * and saves through EstateGridFields.save. The other constructor takes its own title, help text,
 * list and save action. Items are changed in place, so saveAction receives the same list that is
 * bound to the view.
 */
using DalraVan.Modules.Estate.Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DalraVan.Modules.Estate.Views.Estate
{
    /// <summary>
    /// Interaction logic for EstateGridFieldsForm.xaml
    /// </summary>
    public partial class EstateGridFieldsForm : Border
    {
        public Action callbackClose;
        protected List<EstateGridField> items = new List<EstateGridField>();
        /// <summary>
        /// True only while renderAllState sets the select-all box, so input_all_changed ignores
        /// that programmatic change.
        /// </summary>
        protected bool flagAll = false;
        protected Action<List<EstateGridField>> saveAction = (List<EstateGridField> list) => EstateGridFields.save(list);
        
        public EstateGridFieldsForm()
        {
            InitializeComponent();
            this.items = EstateGridFields.itemsWithState();
            this.list_items.ItemsSource = this.items;
            this.renderAllState();
        }

        public EstateGridFieldsForm(string title, string help, List<EstateGridField> items, Action<List<EstateGridField>> saveAction)
        {
            InitializeComponent();
            this.box_title.title = title;
            this.label_help.Text = help;
            this.items = items;
            this.saveAction = saveAction;
            this.list_items.ItemsSource = this.items;
            this.renderAllState();
        }

        protected void renderAllState()
        {
            this.flagAll = true;
            // With three fields and two checked, All gives false; without flagAll the change
            // handler would then uncheck those two. An empty list gives true.
            this.input_all.IsChecked = this.items.All(q => q.isChecked);
            this.flagAll = false;
        }

        private void input_all_changed(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) state leaves the items as they are.
            if (this.flagAll || !this.input_all.IsChecked.HasValue)
            {
                return;
            }
            var flag = input_all.IsChecked.Value;
            foreach (EstateGridField item in this.items)
            {
                item.isChecked = flag;
            }
        }

        private void btn_insert_Click(object sender, RoutedEventArgs e)
        {
            // Saves before running the callback, so a caller that refreshes in callbackClose sees
            // the saved list.
            saveAction(this.items);
            if (callbackClose != null)
            {
                this.callbackClose();
            }
            HandyControl.Interactivity.ControlCommands.Close.Execute(this, this);
        }
    }
}
