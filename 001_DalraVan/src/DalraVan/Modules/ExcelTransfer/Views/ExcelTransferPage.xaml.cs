/*
 * Drives a WPF page that moves records between the database and .xlsx workbooks. Export writes
 * estate or customer records, or an empty template, to a path chosen in a save dialog. Import
 * reads a workbook into fileSheets, picks an ExcelImportMap or lets the user edit one, then
 * previews or runs ExcelImportService with options built from the page controls. filePath and
 * fileSheets are set only after a successful read and feed every row count, column list and log
 * line, while the map, sheet, city and category choices are read again at each preview or import.
 * The running flag and lastMap tie startImport to finishImport.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Core.Database;
using DalraVan.Modules.CustomerCommunication.Model;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.ExcelTransfer.Classes;
using DalraVan.Modules.Zone.Model;
using HandyControl.Controls;
using SqlKata;
using SqlKata.Execution;

namespace DalraVan.Modules.ExcelTransfer.Views
{
    public partial class ExcelTransferPage : Page
    {
        /// <summary>
        /// Sheets of the last workbook read; it starts empty, so the counting and column methods
        /// find nothing before a file is chosen.
        /// </summary>
        protected List<ExcelSheet> fileSheets = new List<ExcelSheet>();
        protected string filePath;
        /// <summary>
        /// Map of the import in progress, kept so finishImport can build its filter message after
        /// the background run has ended.
        /// </summary>
        protected ExcelImportMap lastMap;
        /// <summary>
        /// Bound to list_log in the constructor, so each added string appears as a line in the log
        /// list.
        /// </summary>
        protected ObservableCollection<string> logItems = new ObservableCollection<string>();
        /// <summary>
        /// Set by startImport and cleared by finishImport or by the failure branch, so a second
        /// import can't start while one runs.
        /// </summary>
        protected bool running = false;

        public ExcelTransferPage()
        {
            InitializeComponent();

            list_log.ItemsSource = logItems;
            input_export_target.ItemsSource = ExcelTarget.items();
            input_export_target.SelectedIndex = 0;

            // Maps load directly, while zones and categories go through CoreHelper.taskUi since
            // each needs a database query.
            fillMaps();
            CoreHelper.taskUi(fillZones);
            CoreHelper.taskUi(fillCats);
        }

        protected void fillMaps(string selectKey = null)
        {
            // An explicit key wins; otherwise the current selection is kept, so reloading the list
            // after the map form closes doesn't lose the user's choice.
            var key = selectKey ?? (input_map.SelectedValue == null ? null : input_map.SelectedValue.ToString());

            var items = ExcelImportMapStore.all();
            input_map.ItemsSource = items;

            // A key that no longer exists in the store falls back to the first map.
            if (key != null && items.Any(q => q.key == key))
            {
                input_map.SelectedValue = key;
            }
            else
            {
                input_map.SelectedIndex = 0;
            }
        }

        protected void fillZones()
        {
            var states = new ZoneModel().Query().WhereNull("parent_id").Get<ZoneModel>().ToList();

            // The placeholder has no id set, so it carries the default id 0, which state_changed
            // and buildOptions treat as no selection.
            input_state.ItemsSource = states.Prepend(new ZoneModel { name = "بدون انتخاب" });
            input_state.SelectedIndex = 0;
        }

        protected void fillCats()
        {
            var cats = new EstateCatModel().Query().Where("is_delete", false).Get<EstateCatModel>().ToList();

            input_cat.ItemsSource = cats.Prepend(new EstateCatModel { name = "بدون زونکن" });
            input_cat.SelectedIndex = 0;
        }

        private void state_changed(object sender, SelectionChangedEventArgs e)
        {
            var state = input_state.SelectedItem as ZoneModel;

            // The placeholder (id 0) or no selection empties the city list, so buildOptions then
            // passes no default city.
            if (state == null || state.id == 0)
            {
                input_city.ItemsSource = null;
                return;
            }

            // Cities are the zones whose parent_id is the chosen state's id; states themselves are
            // the zones with a null parent_id.
            var cities = new ZoneModel().Query().Where("parent_id", state.id).Get<ZoneModel>().ToList();

            input_city.ItemsSource = cities;
        }

        private void map_changed(object sender, SelectionChangedEventArgs e)
        {
            fillSheets();
        }

        protected string exportTarget
        {
            // Falls back to "estate" when the combo has no selected value.
            get { return input_export_target.SelectedValue == null ? "estate" : input_export_target.SelectedValue.ToString(); }
        }

        protected string savePath(string name)
        {
            var save = new System.Windows.Forms.SaveFileDialog
            {
                Filter = "Excel|*.xlsx",
                FileName = name,
                AddExtension = true,
                DefaultExt = "xlsx"
            };

            // Returns null when the dialog is cancelled; every caller stops on null.
            if (save.ShowDialog() != System.Windows.Forms.DialogResult.OK) return null;

            return save.FileName;
        }

        private void btn_export_click(object sender, RoutedEventArgs e)
        {
            // When canMessage returns true, the handler stops before any dialog opens.
            if (Permission.Classes.PermissionHelper.canMessage("ExcelTransfer.Export")) return;

            var target = exportTarget;
            var path = savePath(fileName(target));
            if (path == null) return;

            CoreHelper.loadingShow("در حال ساخت فایل اکسل ...");

            CoreHelper.taskRun(() =>
            {
                try
                {
                    // exportItems runs inside the taskRun work, which is why it reads its check
                    // boxes through CoreHelper.ui.
                    var items = exportItems(target);
                    var count = ExcelExportService.save(path, target, items);

                    // The loading overlay is hidden on both the success and the failure branch,
                    // before any message is shown.
                    CoreHelper.loadingHide();

                    CoreHelper.ui(() =>
                    {
                        label_result.Text = "خروجی گرفته شد؛ تعداد رکورد: " + count;
                        MessageBoxC.ShowOk("فایل اکسل ساخته شد\n" + path, null, "     باشه     ");
                    });
                }
                catch (Exception exception)
                {
                    CoreHelper.loadingHide();
                    CoreHelper.messageUiNew("خطا در ساخت فایل: " + exception.Message);
                }
            });
        }

        private void btn_template_click(object sender, RoutedEventArgs e)
        {
            if (Permission.Classes.PermissionHelper.canMessage("ExcelTransfer.Export")) return;

            var target = exportTarget;
            var path = savePath("نمونه-" + fileName(target));
            if (path == null) return;

            try
            {
                // Runs without the loading overlay or taskRun, so the page waits until the
                // template file is written.
                ExcelExportService.saveTemplate(path, target);
                MessageBoxC.ShowOk("فایل نمونه ساخته شد\n" + path, null, "     باشه     ");
            }
            catch (Exception exception)
            {
                MessageBoxC.Show("خطا در ساخت فایل: " + exception.Message);
            }
        }

        protected string fileName(string target)
        {
            // Only "customer" gets the first prefix; any other target, including "estate", gets
            // the second, followed by today's date from Core.Carbon and the .xlsx extension.
            var prefix = target == "customer" ? "درخواست-مشتریان" : "فایلینگ";

            return prefix + "-" + Core.Carbon.NowPersionStrDate("yyyy-MM-dd") + ".xlsx";
        }

        protected List<BaseModel> exportItems(string target)
        {
            // Defaults mean no filtering: every user's records, archived ones included.
            var onlyMine = false;
            var withArchived = true;

            CoreHelper.ui(() =>
            {
                // The check boxes are read through CoreHelper.ui because this method is called
                // from the taskRun work of btn_export_click.
                onlyMine = input_export_mine.IsChecked == true;
                withArchived = input_export_archived.IsChecked == true;
            });

            if (target == "customer")
            {
                // Customer records honour only the "mine" box; the archived box has no effect on
                // this query.
                return new CustomerCommunicationModel().Query()
                    .When(onlyMine, q => q.Where("user_id", global::Modules.Login.Auth.userId))
                    .OrderBy("id").Get<CustomerCommunicationModel>().Cast<BaseModel>().ToList();
            }

            // Estate records can be narrowed to the logged-in user and to unarchived rows; both
            // queries sort by id.
            return new EstateModel().Query()
                .When(onlyMine, q => q.Where("user_id", global::Modules.Login.Auth.userId))
                .When(!withArchived, q => q.Where("is_archived", false))
                .OrderBy("id").Get<EstateModel>().Cast<BaseModel>().ToList();
        }

        private void btn_file_click(object sender, RoutedEventArgs e)
        {
            var open = new System.Windows.Forms.OpenFileDialog { Filter = "Excel|*.xlsx" };
            if (open.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

            var path = open.FileName;

            CoreHelper.loadingShow("در حال خواندن فایل ...");

            CoreHelper.taskRun(() =>
            {
                List<ExcelSheet> sheets;
                try
                {
                    sheets = ExcelDocument.read(path);
                }
                catch (Exception exception)
                {
                    // On a read failure filePath and fileSheets keep the previous workbook, so the
                    // page stays usable with it.
                    CoreHelper.loadingHide();
                    CoreHelper.messageUiNew("فایل خوانده نشد؛ مطمئن شوید فایل از نوع xlsx است.\n" + exception.Message);
                    return;
                }

                CoreHelper.loadingHide();

                CoreHelper.ui(() =>
                {
                    // Both fields change together inside the UI callback, so the sheet list, log
                    // and auto-selected map all see the new workbook.
                    filePath = path;
                    fileSheets = sheets;

                    label_file.Text = Path.GetFileName(path) + "   (" + sheets.Count + " شیت)";

                    // Clears the sheet selection; the counting methods and buildOptions treat an
                    // empty selection as all sheets.
                    fillSheets();
                    logItems.Clear();
                    label_result.Text = "";

                    // Runs last, after the log is cleared, so its messages are the first entries
                    // for the new file.
                    autoSelectMap();
                });
            });
        }

        protected void fillSheets()
        {
            var names = fileSheets.Select(q => q.name).ToList();

            input_sheets.ItemsSource = names;
            // Any earlier sheet choice is dropped, whether after a new file or a map change.
            input_sheets.SelectedItems.Clear();
        }

        protected void autoSelectMap()
        {
            // Headers from rows 1 and 2 of every sheet are pooled, so a map is found whether the
            // file's header sits on the first or second row.
            var headers = new HashSet<string>();

            foreach (var sheet in fileSheets)
            {
                foreach (var header in sheet.header(1).Concat(sheet.header(2)))
                {
                    var key = ExcelValue.normalize(header);
                    if (key.Length == 0) continue;

                    headers.Add(key);
                }
            }

            // A file with no usable header leaves the current map selected and logs nothing.
            if (headers.Count == 0) return;

            ExcelImportMap best = null;
            int bestCount = 0;
            int bestRows = 0;

            foreach (var map in ExcelImportMapStore.all())
            {
                // Counts map column keys found among the normalized headers; a map with none is
                // never a candidate.
                var count = map.columns.Count(q => headers.Contains(q.Key));
                if (count == 0) continue;

                var rows = acceptedRows(map);

                // Parsed as (bestRows == 0 && rows > 0) || ((rows > 0) == (bestRows > 0) && count
                // > bestCount): a map that accepts rows beats one that accepts none, otherwise
                // more matched columns wins. Example: A (3 columns, 0 rows) is replaced by B (2,
                // 5), then B by C (4, 10), while D (6, 0) can't replace C.
                var better = bestRows == 0 && rows > 0 || rows > 0 == bestRows > 0 && count > bestCount;

                if (best == null || better)
                {
                    best = map;
                    bestCount = count;
                    bestRows = rows;
                }
            }

            if (best == null)
            {
                addLog("هیچ نگاشتی با ستون های این فایل تطبیق نداشت؛ یک نگاشت جدید بسازید");
                return;
            }

            input_map.SelectedValue = best.key;

            addLog("نگاشت «" + best.name + "» به صورت خودکار انتخاب شد (" + bestCount +
                " ستون شناسایی شد، " + bestRows + " سطر قابل ثبت)");

            // The chosen map may still accept no rows when every candidate accepts none.
            if (bestRows == 0)
            {
                addLog("هیچ سطری با این نگاشت قابل ثبت نیست؛ نگاشت دیگری را انتخاب کنید یا فیلتر نگاشت را بردارید");
            }
        }

        // فایل درخواست مشتریان که با نگاشت «ملک» (زونکن) خوانده می شود
        protected int demandRows(ExcelImportMap map, List<string> sheetNames = null)
        {
            // Only estate maps are checked; any other target returns 0.
            if (map.target != "estate") return 0;

            // header_row below 1 is treated as 1.
            var headerRow = map.header_row < 1 ? 1 : map.header_row;
            var count = 0;

            // A null or empty list means all sheets of the file.
            var sheets = (sheetNames == null || sheetNames.Count == 0)
                ? fileSheets
                : fileSheets.Where(q => sheetNames.Contains(q.name)).ToList();

            foreach (var sheet in sheets)
            {
                var headers = sheet.header(headerRow);

                var directionIndex = -1;

                // The first column whose header maps to estate_direction_type is used; a sheet
                // without such a column adds nothing.
                for (var i = 0; i < headers.Count; i++)
                {
                    if (map.fieldOf(headers[i]) != "estate_direction_type") continue;

                    directionIndex = i;
                    break;
                }

                if (directionIndex < 0) continue;

                // Every row from headerRow on is checked, empty rows included, and counts when its
                // normalized cell contains the marker text.
                for (var r = headerRow; r < sheet.rows.Count; r++)
                {
                    if (ExcelValue.normalize(sheet.cell(r, directionIndex)).Contains("متقاضی")) count++;
                }
            }

            return count;
        }

        protected string demandHint(int count)
        {
            return count +
                " سطر از این فایل «متقاضی» است و به عنوان فایل ملک ثبت می شود. " +
                "اگر می خواهید این سطر ها داخل بخش «درخواست های مشتریان» ثبت شوند، همین فایل را یک بار دیگر با نگاشت «زونکن - متقاضی ها» وارد کنید.";
        }

        protected int acceptedRows(ExcelImportMap map, List<string> sheetNames = null)
        {
            // Overload for callers that don't need the filtered count.
            return acceptedRows(map, out var filtered, sheetNames);
        }

        protected int acceptedRows(ExcelImportMap map, out int filtered, List<string> sheetNames = null)
        {
            var headerRow = map.header_row < 1 ? 1 : map.header_row;

            var count = 0;
            filtered = 0;

            var sheets = (sheetNames == null || sheetNames.Count == 0)
                ? fileSheets
                : fileSheets.Where(q => sheetNames.Contains(q.name)).ToList();

            foreach (var sheet in sheets)
            {
                var headers = sheet.header(headerRow);

                // A sheet with no header that maps to a field is skipped, adding to neither the
                // accepted nor the filtered count.
                var matched = headers.Any(q =>
                    !string.IsNullOrWhiteSpace(q) && !string.IsNullOrEmpty(map.fieldOf(q)));

                if (!matched) continue;

                var filterIndex = -1;

                // The filter column is found by comparing normalized headers; if none matches,
                // filterIndex stays -1 and no row on that sheet is filtered.
                if (!string.IsNullOrWhiteSpace(map.filter_column))
                {
                    var filterKey = ExcelValue.normalize(map.filter_column);

                    for (var i = 0; i < headers.Count; i++)
                    {
                        if (ExcelValue.normalize(headers[i]) != filterKey) continue;

                        filterIndex = i;
                        break;
                    }
                }

                // Example: header_row 1, rows.Count 11 gives rows 1 to 10; with two empty rows and
                // three refused by acceptRow, count is 5 and filtered is 3. Empty rows are counted
                // in neither.
                for (var r = headerRow; r < sheet.rows.Count; r++)
                {
                    if (sheet.isEmptyRow(r)) continue;

                    if (filterIndex >= 0 && !map.acceptRow(sheet.cell(r, filterIndex)))
                    {
                        filtered++;
                        continue;
                    }

                    count++;
                }
            }

            return count;
        }

        protected ExcelImportMap selectedMap()
        {
            // Null when nothing is selected or the item isn't an ExcelImportMap.
            return input_map.SelectedItem as ExcelImportMap;
        }

        // ستون های فایل و یک نمونه مقدار از هر کدام، برای گزینه های نگاشت سفارشی
        protected List<string> fileColumns(out Dictionary<string, string> samples)
        {
            samples = new Dictionary<string, string>();

            var columns = new List<string>();

            var map = selectedMap();
            // The header row comes from the selected map, clamped to 1, and defaults to 1 when no
            // map is selected.
            var headerRow = map == null || map.header_row < 1 ? 1 : map.header_row;

            foreach (var sheet in fileSheets)
            {
                var headers = sheet.header(headerRow);

                for (var c = 0; c < headers.Count; c++)
                {
                    var header = headers[c];
                    if (string.IsNullOrWhiteSpace(header)) continue;

                    var key = ExcelValue.normalize(header);

                    // Headers that normalize to the same key appear once, spelled as the first
                    // occurrence trimmed.
                    if (!columns.Any(q => ExcelValue.normalize(q) == key)) columns.Add(header.Trim());

                    // A sample is looked up again only while the stored one is empty, so a later
                    // sheet can supply a value.
                    if (samples.ContainsKey(key) && samples[key].Length > 0) continue;

                    samples[key] = firstValue(sheet, headerRow, c);
                }
            }

            return columns;
        }

        protected string firstValue(ExcelSheet sheet, int headerRow, int columnIndex)
        {
            // Looks at most 20 rows from headerRow and returns "" if all of them are blank.
            for (var r = headerRow; r < sheet.rows.Count && r < headerRow + 20; r++)
            {
                var value = sheet.cell(r, columnIndex);
                if (!string.IsNullOrWhiteSpace(value)) return value.Trim();
            }

            return "";
        }

        private void btn_map_edit_click(object sender, RoutedEventArgs e)
        {
            var map = selectedMap();

            if (map == null)
            {
                MessageBoxC.Show("ابتدا یک نگاشت انتخاب کنید");
                return;
            }

            openMapForm(map);
        }

        private void btn_map_new_click(object sender, RoutedEventArgs e)
        {
            openMapForm(null);
        }

        protected void openMapForm(ExcelImportMap map)
        {
            var columns = fileColumns(out var samples);

            // Editing an existing map works without a file, but a new map needs the file's columns
            // to choose from.
            if (columns.Count == 0 && map == null)
            {
                MessageBoxC.Show("برای ساخت نگاشت جدید، اول فایل اکسل را انتخاب کنید تا ستون هایش خوانده شود");
                return;
            }

            var form = new ExcelImportMapForm(map, columns, samples);

            // After the form closes the list reloads; an edited map is reselected by its key, and
            // a new map leaves the previous selection in place.
            form.callbackClose = () => fillMaps(map == null ? null : map.key);

            Dialog.Show(form);
        }

        protected ExcelImportOptions buildOptions()
        {
            var map = selectedMap();

            if (string.IsNullOrEmpty(filePath))
            {
                MessageBoxC.Show("ابتدا فایل اکسل را انتخاب کنید");
                return null;
            }

            if (map == null)
            {
                MessageBoxC.Show("نگاشت مورد نظر را انتخاب کنید");
                return null;
            }

            // Only the city combo sets the default city; a state alone with no city leaves it
            // null.
            var zone = input_city.SelectedItem as ZoneModel;
            var cat = input_cat.SelectedItem as EstateCatModel;

            var options = new ExcelImportOptions
            {
                filePath = filePath,
                map = map,
                sheets = input_sheets.SelectedItems.Cast<string>().ToList(),
                defaultCityId = zone == null || zone.id == 0 ? (int?)null : zone.id,
                defaultCatId = cat == null || cat.id == 0 ? (int?)null : cat.id
            };

            return options;
        }

        private void btn_preview_click(object sender, RoutedEventArgs e)
        {
            var options = buildOptions();
            if (options == null) return;

            logItems.Clear();

            // The per-sheet column summary is logged at once, before the background preview
            // starts.
            previewColumns(options);

            CoreHelper.loadingShow("در حال آماده سازی پیش نمایش ...");

            CoreHelper.taskRun(() =>
            {
                try
                {
                    var service = new ExcelImportService();
                    // Only the first 200 rows are previewed.
                    var rows = service.preview(options, 200);

                    CoreHelper.loadingHide();

                    CoreHelper.ui(() => fillPreview(options.map, rows));
                }
                catch (Exception exception)
                {
                    CoreHelper.loadingHide();
                    CoreHelper.messageUiNew("خطا در پیش نمایش: " + exception.Message);
                }
            });
        }

        protected void fillPreview(ExcelImportMap map, List<ExcelPreviewRow> rows)
        {
            // ItemsSource is cleared before the columns are rebuilt, since the new map may show a
            // different set of fields.
            preview_grid.ItemsSource = null;
            preview_grid.Columns.Clear();

            preview_grid.Columns.Add(previewColumn("شیت", "sheet"));
            preview_grid.Columns.Add(previewColumn("سطر", "row"));
            preview_grid.Columns.Add(previewColumn("وضعیت", "status"));

            // A field gets a column only when at least one previewed row has a non-empty value for
            // it.
            foreach (var field in ExcelFieldCatalog.items(map.target))
            {
                var any = rows.Any(q => q.values.ContainsKey(field.key) && !string.IsNullOrEmpty(q.values[field.key]));
                if (!any) continue;

                // The binding path indexes the row's values dictionary by field key.
                preview_grid.Columns.Add(previewColumn(field.label, "values[" + field.key + "]"));
            }

            preview_grid.ItemsSource = rows;

            var established = rows.Count(q => q.status == "ثبت جدید");
            var updated = rows.Count(q => q.status == "به روزرسانی");
            var filtered = rows.Count(q => q.status.StartsWith("رد می شود (فیلتر"));

            // Rejected is whatever is neither new nor updated; e.g. 200 rows with 120 new and 30
            // updated gives 50, filtered rows included.
            label_result.Text = "پیش نمایش " + rows.Count + " سطر اول | ثبت جدید: " + established +
                " | به روزرسانی: " + updated + " | رد شده: " + (rows.Count - established - updated);

            if (filtered > 0) addLog(ExcelImportService.filterMessage(map, filtered));

            var demands = demandRows(map, input_sheets.SelectedItems.Cast<string>().ToList());
            if (demands > 0) addLog(demandHint(demands));

            // A popup appears only when no row would be written and the filter is the reason for
            // some of them.
            if (established + updated == 0 && filtered > 0)
            {
                MessageBoxC.Show(ExcelImportService.filterMessage(map, filtered));
            }
        }

        protected DataGridTextColumn previewColumn(string header, string path)
        {
            return new DataGridTextColumn
            {
                Header = header,
                Binding = new System.Windows.Data.Binding(path),
                MaxWidth = 240
            };
        }

        protected void previewColumns(ExcelImportOptions options)
        {
            var map = options.map;

            var sheets = fileSheets;

            // An empty sheet selection keeps all sheets, as in the other counting methods.
            if (options.sheets.Count > 0)
            {
                sheets = sheets.Where(q => options.sheets.Contains(q.name)).ToList();
            }

            addLog("نگاشت: " + map.name + "  |  نوع اطلاعات: " + ExcelTarget.label(map.target));

            var total = 0;

            foreach (var sheet in sheets)
            {
                // Uses map.header_row as stored, without the clamp used in acceptedRows.
                var headers = sheet.header(map.header_row);

                var matched = new List<string>();
                var ignored = new List<string>();

                foreach (var header in headers)
                {
                    if (string.IsNullOrWhiteSpace(header)) continue;

                    var field = ExcelFieldCatalog.find(map.target, map.fieldOf(header));

                    if (field == null)
                    {
                        ignored.Add(header.Trim());
                        continue;
                    }

                    matched.Add(header.Trim() + " ← " + field.label);
                }

                // Example: 101 rows with header_row 1 gives 100; Math.Max keeps the count from
                // going negative.
                var rows = Math.Max(0, sheet.rows.Count - map.header_row);

                total += rows;

                addLog("— شیت «" + sheet.name + "»: " + rows + " سطر، " + matched.Count + " ستون شناسایی شده");

                if (matched.Count > 0) addLog("     " + string.Join("  |  ", matched));

                if (ignored.Count > 0) addLog("     وارد نمی شود: " + string.Join("، ", ignored));
            }

            label_result.Text = "مجموع سطر های قابل بررسی: " + total;
        }

        private void btn_import_click(object sender, RoutedEventArgs e)
        {
            // Import has its own permission key, separate from export.
            if (Permission.Classes.PermissionHelper.canMessage("ExcelTransfer.Import")) return;

            if (running) return;

            var options = buildOptions();
            if (options == null) return;

            int filtered;
            // Rows are counted before asking, so nothing is imported when the map would accept
            // none.
            var accepted = acceptedRows(options.map, out filtered, options.sheets);

            if (accepted == 0)
            {
                // The filter message is shown when rows were filtered out; otherwise no header
                // matched the map.
                var message = filtered > 0
                    ? ExcelImportService.filterMessage(options.map, filtered)
                    : "هیچ ستونی از این فایل با نگاشت «" + options.map.name +
                      "» تطبیق ندارد؛ نگاشت دیگری انتخاب کنید یا با دکمه «نگاشت جدید» یکی بسازید.";

                MessageBoxC.Show("با این نگاشت هیچ سطری وارد نمی شود.\n\n" + message);
                return;
            }

            var question = accepted + " سطر با نگاشت «" + options.map.name + "» داخل بخش «" +
                           ExcelTarget.label(options.map.target) + "» ثبت می شود.\n";

            var demands = demandRows(options.map, options.sheets);
            if (demands > 0) question += "\n" + demandHint(demands) + "\n";

            question += "\nپیشنهاد می شود قبل از این کار یک پشتیبان از اطلاعات بگیرید.\n\nادامه می دهید؟";

            // startImport runs only if the user answers yes.
            MessageBoxC.ShowYesNo(question, () => startImport(options));
        }

        protected void startImport(ExcelImportOptions options)
        {
            running = true;
            // Remembered here because finishImport receives only the result, not the options.
            lastMap = options.map;
            logItems.Clear();

            progress.Visibility = Visibility.Visible;
            progress.Value = 0;
            progress.Maximum = 100;

            label_result.Text = "در حال ورود اطلاعات ...";

            CoreHelper.taskRun(() =>
            {
                var service = new ExcelImportService();

                service.onProgress = (done, total) =>
                {
                    CoreHelper.ui(() =>
                    {
                        // Percent of rows done: 30 of 120 gives 25; a total of 0 shows 100 to
                        // avoid dividing by zero.
                        progress.Value = total == 0 ? 100 : done * 100.0 / total;
                    });
                };

                try
                {
                    var result = service.run(options);

                    // On success finishImport clears running; on failure the catch below does the
                    // same, so the flag is cleared in both cases.
                    CoreHelper.ui(() => finishImport(result));
                }
                catch (Exception exception)
                {
                    CoreHelper.ui(() =>
                    {
                        running = false;
                        progress.Visibility = Visibility.Collapsed;
                        label_result.Text = "ورود اطلاعات ناموفق بود";
                        addLog(exception.Message);
                    });
                }
            });
        }

        protected void finishImport(ExcelImportResult result)
        {
            running = false;
            progress.Visibility = Visibility.Collapsed;

            label_result.Text = result.summary;

            // Each service message becomes a log line; a success line is added only when there
            // were none.
            foreach (var message in result.messages) addLog(message);

            if (result.messages.Count == 0) addLog("ورود اطلاعات بدون خطا انجام شد");

            var text = "ورود اطلاعات تمام شد\n\n" + result.summary;

            // The filter hint is added only when nothing was inserted or updated and rows were
            // filtered out.
            if (result.inserted + result.updated == 0 && result.filtered > 0 && lastMap != null)
            {
                text += "\n\n" + ExcelImportService.filterMessage(lastMap, result.filtered);
            }

            MessageBoxC.ShowOk(text, null, "     باشه     ");
        }

        protected void addLog(string message)
        {
            // Callers reach this from UI handlers or CoreHelper.ui callbacks, since logItems is
            // bound to a WPF list.
            logItems.Add(message);
        }
    }
}
