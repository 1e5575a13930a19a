/*
 * Edits one import map in a dialog. The constructor works on a copy of the map, or a blank map for
 * a new one, fills the inputs from it and builds one grid row per column. Changing the target
 * rebuilds each row's field choices. Saving copies the map again, writes the inputs and every
 * row's field into that copy, and stores it only when a name is given and mappedCount is above
 * zero. Deleting asks first and then removes the stored map. Both save and delete then run
 * callbackClose and close the dialog.
 */
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.ExcelTransfer.Classes;
using HandyControl.Interactivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.ExcelTransfer.Views
{
    /// <summary>
    /// Edits one import map: its options and, per file column, the field it feeds.
    /// </summary>
    public partial class ExcelImportMapForm : Border
    {
        /// <summary>
        /// Run by close() just before the dialog closes, after a save or a delete; it may be left
        /// null.
        /// </summary>
        public Action callbackClose;
        /// <summary>
        /// A copy of the given map (or a blank one for a new map), so cancelling changes nothing.
        /// </summary>
        protected ExcelImportMap map;
        protected bool isNew;
        protected ObservableCollection<ExcelImportMapRow> rows = new ObservableCollection<ExcelImportMapRow>();

        public ExcelImportMapForm(ExcelImportMap map, List<string> columns, Dictionary<string, string> samples)
        {
            InitializeComponent();
            isNew = map == null;
            this.map = isNew ? new ExcelImportMap() : map.copy();

            input_name.Text = this.map.name;
            // A stored header row below 1, such as 0, is shown as 1, so the input never starts
            // below the first row.
            input_header_row.Value = this.map.header_row < 1 ? 1 : this.map.header_row;
            input_sheet_type.IsChecked = this.map.sheet_name_as_type;
            input_create_items.IsChecked = this.map.create_missing_items;
            input_update_existing.IsChecked = this.map.update_existing;
            input_filter_column.Text = this.map.filter_column;
            input_filter_values.Text = this.map.filter_values;
            input_filter_exclude.IsChecked = this.map.filter_exclude;

            // The file's columns come first; columns the map knows but the file lacks follow, so
            // saving never drops them.
            foreach (var column in columns)
            {
                string sample;
                // Samples are keyed by the normalized column name, so the lookup normalizes too; a
                // column with no sample leaves sample null.
                samples.TryGetValue(ExcelValue.normalize(column), out sample);
                rows.Add(new ExcelImportMapRow { column = column, sample = sample, field = this.map.fieldOf(column) });
            }
            foreach (var entry in this.map.columns)
            {
                // The stored keys are compared with normalized file columns, so a column already
                // added from the file is not listed a second time.
                if (rows.Any(q => ExcelValue.normalize(q.column) == entry.Key)) continue;
                rows.Add(new ExcelImportMapRow { column = entry.Key, sample = "", field = entry.Value });
            }
            itemsGrid.ItemsSource = rows;

            input_target.ItemsSource = ExcelTarget.items();
            input_target.SelectedValue = this.map.target;

            btn_map_delete.Visibility = isNew ? Visibility.Collapsed : Visibility.Visible;
        }

        protected string target()
        {
            // With nothing selected the estate target is used, so save and the option lists always
            // have a target.
            return input_target.SelectedValue == null ? ExcelTarget.estate : input_target.SelectedValue.ToString();
        }

        private void target_changed(object sender, SelectionChangedEventArgs e)
        {
            // Fields missing from the new target's catalog are cleared.
            var options = ExcelFieldOption.build(ExcelFieldCatalog.items(target()));
            foreach (var row in rows) row.setOptions(options);
        }

        private void btn_map_save_click(object sender, RoutedEventArgs e)
        {
            save();
        }

        protected void save()
        {
            if (string.IsNullOrWhiteSpace(input_name.Text))
            {
                MessageBoxC.Show("نام نگاشت را وارد کنید");
                return;
            }
            // Validation below works on this second copy, so a save that fails the mapping check
            // leaves the form's map as it was.
            var result = map.copy();
            result.name = input_name.Text.Trim();
            result.target = target();
            result.header_row = (int)input_header_row.Value;
            result.sheet_name_as_type = input_sheet_type.IsChecked == true;
            result.create_missing_items = input_create_items.IsChecked == true;
            result.update_existing = input_update_existing.IsChecked == true;
            result.filter_column = input_filter_column.Text;
            result.filter_values = input_filter_values.Text;
            result.filter_exclude = input_filter_exclude.IsChecked == true;
            // The column list starts empty and is refilled from the rows alone, so it holds only
            // what the grid now shows.
            result.columns = new Dictionary<string, string>();
            foreach (var row in rows) result.setField(row.column, row.field);

            if (result.mappedCount == 0)
            {
                MessageBoxC.Show("حداقل یک ستون باید به فیلدی وصل شده باشد");
                return;
            }
            ExcelImportMapStore.save(result);
            close();
        }

        private void btn_map_delete_click(object sender, RoutedEventArgs e)
        {
            // A built-in map only loses its stored changes; an unchanged built-in has nothing to
            // remove.
            if (map.builtin && !ExcelImportMapStore.isOverridden(map.key))
            {
                MessageBoxC.Show("نگاشت های آماده ی برنامه حذف نمی شوند");
                return;
            }
            var question = map.builtin
                ? "تغییرات نگاشت «" + map.name + "» برداشته شود و نسخه ی اصلی برگردد؟"
                : "نگاشت «" + map.name + "» حذف شود؟";
            // Nothing is removed or closed unless the user answers yes.
            MessageBoxC.ShowYesNo(question, () =>
            {
                ExcelImportMapStore.remove(map.key);
                close();
            });
        }

        protected void close()
        {
            callbackClose?.Invoke();
            // The callback runs first, while the dialog is still open, and then HandyControl's
            // close command closes it.
            ControlCommands.Close.Execute(this, this);
        }
    }

    /// <summary>
    /// One file column in the map grid and the field chosen for it.
    /// </summary>
    public class ExcelImportMapRow : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected string _field = "";

        public string column { get; set; }
        public string sample { get; set; }
        public List<ExcelFieldOption> options { get; protected set; } = new List<ExcelFieldOption>();

        public string field
        {
            get { return _field; }
            set
            {
                // A null value is stored as "", so field is never null, and each set tells the
                // grid to refresh.
                _field = value ?? "";
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(field)));
            }
        }

        public void setOptions(List<ExcelFieldOption> options)
        {
            // The kept field is set again after the list changes, since the combo box may clear it
            // while its items are replaced.
            string keep = options.Any(q => q.key == _field) ? _field : "";
            this.options = options;
            // Raising this change before setting field lets the combo box take the new items
            // before the kept value is put back.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(options)));
            field = keep;
        }
    }
}
