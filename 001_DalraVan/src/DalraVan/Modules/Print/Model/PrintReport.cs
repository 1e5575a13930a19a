/*
 * Holds a printable table report: title, subtitle, closing note, footer and orientation flags, a
 * list of columns, and rows whose cells map to columns by position. A report is built either by
 * chaining column, row, summary and space, which each return the same report, or by fromGrid.
 * fromGrid takes the visible bound columns of a DataGrid and reads each item's cells by
 * reflection. PrintDocumentBuilder turns the model into a document.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DalraVan.Modules.Print.Model
{
    public class PrintColumn
    {
        public string title { get; set; }

        /// <summary>
        /// Relative weight for this column's share of the page. A value of 0 or less means the
        /// builder's default weight. Widths are rescaled, so they do not need to add up to the page
        /// width.
        /// </summary>
        public double width { get; set; }

        public TextAlignment align { get; set; } = TextAlignment.Center;

        /// <summary>
        /// Property name that fromGrid reads from each grid item. It is null when the column's
        /// binding is not a Binding.
        /// </summary>
        public string field { get; set; }

        public PrintColumn() { }

        public PrintColumn(string title, double width = 0)
        {
            this.title = title;
            this.width = width;
        }
    }

    public class PrintRow
    {
        /// <summary>
        /// Summary rows are drawn bold on a shaded background.
        /// </summary>
        public bool isSummary { get; set; }

        // ادغام دو ستون آخر برای خلاصه مالی
        public bool merged { get; set; }

        /// <summary>
        /// Cells line up with the report's columns by index.
        /// </summary>
        public List<string> cells = new List<string>();

        public PrintRow() { }

        public PrintRow(params string[] cells)
        {
            this.cells.AddRange(cells);
        }
    }

    // مدل گزارش چاپی
    public class PrintReport
    {
        // عنوان و توضیح
        public string title { get; set; } = "";
        public string subTitle { get; set; } = "";

        // نت پایانی چاپ
        public string note { get; set; } = "";

        // حاشیه پایین هر صفحه با شماره صفحه و تاریخ چاپ
        public bool showFooter { get; set; } = true;

        // افقی (true) یا عمودی (false) - پیش‌فرض عمودی
        public bool landscape { get; set; } = false;

        public List<PrintColumn> columns = new List<PrintColumn>();
        public List<PrintRow> rows = new List<PrintRow>();

        public PrintReport() { }

        public PrintReport(string title, string subTitle = "")
        {
            this.title = title;
            this.subTitle = subTitle;
        }

        public PrintReport column(string title, double width = 0, TextAlignment align = TextAlignment.Center)
        {
            columns.Add(new PrintColumn(title, width) { align = align });
            return this;
        }

        public PrintReport row(params string[] cells)
        {
            rows.Add(new PrintRow(cells));
            return this;
        }

        // ردیف خلاصه مالی با ادغام دو ستون آخر
        public PrintReport summary(string label, string value)
        {
            var row = new PrintRow() { isSummary = true, merged = true };

            // The column count is read at call time, so columns must be added before summary rows.
            // The row gets one blank cell per column, and the label and value go into the last
            // two; with 4 columns that is cells 2 and 3.
            for (int i = 0; i < columns.Count; i++) row.cells.Add("");

            if (columns.Count >= 2)
            {
                row.cells[columns.Count - 2] = label;
                row.cells[columns.Count - 1] = value;
            }
            else if (columns.Count == 1)
            {
                // A single column holds the label and value joined by a space. With no columns the
                // row stays empty.
                row.cells[0] = label + " " + value;
            }

            rows.Add(row);
            return this;
        }

        // ردیف خالی فاصله‌گذار
        public PrintReport space()
        {
            var row = new PrintRow();
            // Like summary, a spacer row is only as wide as the columns added so far.
            for (int i = 0; i < columns.Count; i++) row.cells.Add("");

            rows.Add(row);
            return this;
        }

        // تهیه گزارش از روی یک جدول (DataGrid)
        public static PrintReport fromGrid(DataGrid grid, string title, string subTitle = "")
        {
            var report = new PrintReport(title, subTitle);

            // Only visible bound columns with a non-empty header are printed. Grid widths are not
            // copied, so every column gets the default weight and an equal share of the page.
            var cols = grid.Columns
                .Where(q => q.Visibility == Visibility.Visible)
                .Where(q => q is DataGridBoundColumn)
                .Where(q => q.Header != null && q.Header.ToString() != "")
                .Cast<DataGridBoundColumn>()
                .ToList();

            foreach (var col in cols)
            {
                var binding = col.Binding as System.Windows.Data.Binding;
                // Binding.Path.Path is used as a property name, so a nested path finds no property
                // in readField and its cells print empty.
                report.columns.Add(new PrintColumn(col.Header.ToString()) { field = binding == null ? null : binding.Path.Path });
            }

            // With no items source, the report has headers but no rows.
            if (grid.ItemsSource == null) return report;

            foreach (var data in grid.ItemsSource)
            {
                var row = new PrintRow();

                foreach (var column in report.columns)
                {
                    row.cells.Add(readField(data, column.field));
                }

                report.rows.Add(row);
            }

            return report;
        }

        // خواندن فیلد به کمک بازتاب
        protected static string readField(object data, string field)
        {
            if (data == null || string.IsNullOrEmpty(field)) return "";

            try
            {
                // Only public properties of the item's runtime type are found. A missing property,
                // a null value or an exception from the getter all give an empty cell; any other
                // value is printed with ToString.
                var property = data.GetType().GetProperty(field);
                if (property == null) return "";

                var value = property.GetValue(data, null);
                return value == null ? "" : value.ToString();
            }
            catch (System.Exception)
            {
                return "";
            }
        }
    }
}
