/*
 * Builds a right-to-left FlowDocument from a PrintReport: an optional centred title and subtitle,
 * one table, and an optional closing note. build fixes the page size and one content column, then
 * buildTable shares that content width out among the columns through columnWidths. buildTable adds
 * a shaded header row and one body row per report row through buildRow, which draws merged summary
 * rows in a special layout. Every cell comes from cell. PrintPreview calls build without a size
 * for the on-screen preview, and with the printer's printable area when printing.
 */
using DalraVan.Modules.Print.Model;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace DalraVan.Modules.Print.Classes
{
    // سازنده سند FlowDocument (سبک فاکتور) برای پیش‌نمایش و چاپ
    public static class PrintDocumentBuilder
    {
        // فونت فارسی پروژه
        public static readonly FontFamily font = new FontFamily("vazirmatn");

        /// <summary>
        /// Cell border colour. headBrush shades both the header row and the summary rows.
        /// </summary>
        private static readonly Brush borderBrush = new SolidColorBrush(Color.FromRgb(222, 226, 230));
        private static readonly Brush headBrush = new SolidColorBrush(Color.FromRgb(245, 245, 245));

        // اندازه A4 در یک‌نودوششم اینچ
        public const double a4Width = 793.7;
        /// <summary>
        /// build swaps these two values when the report is landscape.
        /// </summary>
        public const double a4Height = 1122.5;

        // حاشیه داخلی هر صفحه
        public const double pageMargin = 40;

        // پهنای پیش‌فرض ستون‌های بدون عرض
        public const double autoWidth = 160;

        // ساخت سند فلو - اندازه صفحه از روی برگزیده‌های پیش‌نمایش یا چاپگر می‌آید
        public static FlowDocument build(PrintReport report, double pageWidth = 0, double pageHeight = 0)
        {
            // When either size is missing or not positive, the page falls back to A4 in the
            // report's orientation. For example, landscape gives 1122.5 wide by 793.7 high. The
            // preview takes this path, while printing passes real sizes.
            if (pageWidth <= 0 || pageHeight <= 0)
            {
                pageWidth = report.landscape ? a4Height : a4Width;
                pageHeight = report.landscape ? a4Width : a4Height;
            }

            // ColumnWidth is the page width less both margins, for example 793.7 − 80 = 713.7 for
            // portrait A4. Because it is not flexible, content flows in a single column and the
            // table is sized to exactly that width.
            var document = new FlowDocument()
            {
                FlowDirection = FlowDirection.RightToLeft,
                FontFamily = font,
                FontSize = 12,
                Background = Brushes.White,
                Foreground = Brushes.Black,
                PagePadding = new Thickness(pageMargin),
                ColumnWidth = pageWidth - pageMargin * 2,
                IsColumnWidthFlexible = false,
                PageWidth = pageWidth,
                PageHeight = pageHeight
            };

            // عنوان گزارش
            if (!string.IsNullOrEmpty(report.title))
            {
                document.Blocks.Add(new Paragraph(new Run(report.title))
                {
                    FontSize = 15,
                    FontWeight = FontWeights.Bold,
                    TextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0, 0, 0, 4)
                });
            }

            // توضیح گزارش
            if (!string.IsNullOrEmpty(report.subTitle))
            {
                document.Blocks.Add(new Paragraph(new Run(report.subTitle))
                {
                    FontSize = 12,
                    TextAlignment = TextAlignment.Center,
                    Foreground = Brushes.DimGray,
                    Margin = new Thickness(0, 0, 0, 12)
                });
            }

            // The table is added even when there are no rows, so the header always prints. It
            // receives the fixed content width set above.
            document.Blocks.Add(buildTable(report, document.ColumnWidth));

            // نت پایانی
            if (!string.IsNullOrEmpty(report.note))
            {
                document.Blocks.Add(new Paragraph(new Run(report.note))
                {
                    FontSize = 11,
                    Foreground = Brushes.DimGray,
                    Margin = new Thickness(0, 12, 0, 0)
                });
            }

            return document;
        }

        // ساخت جدول گزارش
        private static Table buildTable(PrintReport report, double contentWidth)
        {
            // Zero cell spacing lets the borders of neighbouring cells meet as a single grid.
            var table = new Table()
            {
                CellSpacing = 0,
                Margin = new Thickness(0)
            };

            // تعیین عرض ستون‌ها؛ ستون‌های بدون عرض، عرض پیش‌فرض
            var widths = columnWidths(report, contentWidth);
            // One TableColumn per report column, in the same order as the header and row cells.
            foreach (var width in widths)
            {
                table.Columns.Add(new TableColumn() { Width = new GridLength(width) });
            }

            // سرستون جدول
            var head = new TableRowGroup();
            var headRow = new TableRow();

            foreach (var column in report.columns)
            {
                // Header cells are bold, shaded and use each column's own alignment.
                headRow.Cells.Add(cell(column.title, column.align, true, headBrush));
            }

            head.Rows.Add(headRow);
            table.RowGroups.Add(head);

            // بدنه جدول
            var body = new TableRowGroup();

            foreach (var item in report.rows)
            {
                body.Rows.Add(buildRow(report, item));
            }

            table.RowGroups.Add(body);

            return table;
        }

        // ساخت یک ردیف
        private static TableRow buildRow(PrintReport report, PrintRow item)
        {
            var row = new TableRow();
            // Cells are produced per report column, so a row with fewer cells gets blank ones and
            // any extra cells are ignored.
            int total = report.columns.Count;

            // سطر خلاصه مالی با دو ستون آخر ادغام شده
            bool merged = item.merged && total >= 4;
            // Merging needs at least four columns; with fewer, a merged row is drawn by the
            // ordinary loop below. The merged layout still fills exactly total columns. For
            // example, with 5 columns the blank cell spans 2, the label takes the 3rd and the
            // value spans the 4th and 5th.
            if (merged)
            {
                var empty = cell("", TextAlignment.Center, false, Brushes.Transparent);
                empty.ColumnSpan = total - 3;
                row.Cells.Add(empty);

                // Label and value are read from the last two positions, where PrintReport.summary
                // writes them. A position that is missing gives empty text.
                var left = total - 2 < item.cells.Count ? item.cells[total - 2] : "";
                var right = total - 1 < item.cells.Count ? item.cells[total - 1] : "";

                row.Cells.Add(cell(left, TextAlignment.Center, true, headBrush));

                var value = cell(right, TextAlignment.Center, true, headBrush);
                value.ColumnSpan = 2;
                row.Cells.Add(value);

                return row;
            }

            for (int i = 0; i < total; i++)
            {
                var text = i < item.cells.Count ? item.cells[i] : "";
                var align = report.columns[i].align;

                // Summary rows that are not merged are still bold on the shaded background.
                row.Cells.Add(cell(text, align, item.isSummary, item.isSummary ? headBrush : Brushes.Transparent));
            }

            return row;
        }

        // عرض ستون‌های جدول
        private static double[] columnWidths(PrintReport report, double contentWidth)
        {
            // Zero columns give an empty array, and a width left over that is not positive gives
            // all zeros.
            var widths = new double[report.columns.Count];
            if (report.columns.Count == 0) return widths;

            double fixedTotal = 0;
            foreach (var column in report.columns)
            {
                // Widths act as relative weights. A column without a width counts as autoWidth,
                // and every weight is then scaled so the total fits the available width.
                fixedTotal += (column.width > 0) ? column.width : autoWidth;
            }

            // Holds back 1.5 units per column before sharing out the content width. Example: a
            // content width of 713.7 and weights 0, 100, 0 give fixedTotal 420 and available
            // 709.2, so the widths are about 270.2, 168.9 and 270.2.
            var available = contentWidth - report.columns.Count * 1.5;
            if (available <= 0 || fixedTotal <= 0) return widths;

            for (int i = 0; i < report.columns.Count; i++)
            {
                var width = (report.columns[i].width > 0) ? report.columns[i].width : autoWidth;
                widths[i] = available * (width / fixedTotal);
            }

            return widths;
        }

        // ساخت یک خانه جدول
        private static TableCell cell(string text, TextAlignment align, bool bold, Brush background)
        {
            // Null text becomes an empty run. Every cell gets the same padding and thin border,
            // and only alignment, weight and background differ.
            var paragraph = new Paragraph(new Run(text ?? ""))
            {
                TextAlignment = align,
                Margin = new Thickness(0)
            };
            paragraph.FontWeight = bold ? FontWeights.Bold : FontWeights.Normal;

            return new TableCell(paragraph)
            {
                Padding = new Thickness(5),
                BorderBrush = borderBrush,
                BorderThickness = new Thickness(0.7),
                Background = background
            };
        }
    }
}
