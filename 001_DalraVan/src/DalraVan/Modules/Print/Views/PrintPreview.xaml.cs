/*
 * Shows a report in a modal preview window and prints it. The preview document is built at A4 size
 * in the report's orientation, and its zoom is fitted to the viewer's width. The orientation
 * button flips landscape on the shared report object and rebuilds the document. Printing asks for
 * a printer, rebuilds the document at the printer's printable area, and sends it through
 * PrintPaginator, which adds the page footer when showFooter is set.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Core.Classes;
using DalraVan.Modules.Print.Classes;
using DalraVan.Modules.Print.Model;
using HandyControl.Tools.Extension;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DalraVan.Modules.Print.Views
{
    // صفحه پیش‌نمایش چاپ:
    // show = پیش‌نمایش، print = چاپ مستقیم
    public partial class PrintPreview
    {
        protected PrintReport report;

        protected FlowDocument document;

        // نمایش پیش‌نمایش
        public static void show(PrintReport report)
        {
            var preview = new PrintPreview(report);
            preview.ShowDialog();
        }

        // چاپ مستقیم (با گفت‌وگوی پرینتر)
        public static void print(PrintReport report)
        {
            var printDialog = new System.Windows.Controls.PrintDialog();
            // Orientation is set before the dialog opens, so the dialog starts with the report's
            // layout. A cancelled dialog returns without building anything.
            printDialog.PrintTicket.PageOrientation = report.landscape ? System.Printing.PageOrientation.Landscape : System.Printing.PageOrientation.Portrait;

            if (printDialog.ShowDialog() != true) return;

            var document = PrintDocumentBuilder.build(report, printDialog.PrintableAreaWidth, printDialog.PrintableAreaHeight);
            printDialog.PrintDocument(paginator(document, report), report.title);
        }

        public PrintPreview(PrintReport report)
        {
            InitializeComponent();

            this.report = report;
            Title = string.IsNullOrEmpty(report.title) ? "پیش‌نمایش چاپ" : report.title;

            refreshDocument();
            // The fitZoom call inside refreshDocument returns early while the viewer has no width
            // yet, so the zoom is fitted again once the window has loaded.
            Loaded += (s, e) => fitZoom();
        }

        // تطبیق خودکار بزرگنمایی با عرض صفحات
        protected void fitZoom()
        {
            if (document == null || viewer.ActualWidth <= 0) return;

            var availableWidth = viewer.ActualWidth > 0 ? viewer.ActualWidth : ActualWidth - 60;
            // For example, a viewer 900 wide with portrait A4 gives (900 − 40) / 793.7 × 100 ≈
            // 108, which is then clamped to the range 20–400.
            var zoom = (availableWidth - 40) / document.PageWidth * 100;

            viewer.Zoom = zoom < 20 ? 20 : (zoom > 400 ? 400 : zoom);
        }

        // تهیه سند برای نمایش
        protected void refreshDocument()
        {
            document = PrintDocumentBuilder.build(report);
            viewer.Document = document;
            fitZoom();
        }

        // صفحه‌بندی سند با اندازه صفحه سند
        protected static DocumentPaginator paginator(FlowDocument document, PrintReport report)
        {
            var source = (document as IDocumentPaginatorSource).DocumentPaginator;
            // The paginator gets the document's page size first; PrintPaginator then subtracts its
            // footer height from it.
            source.PageSize = new Size(document.PageWidth, document.PageHeight);

            return new PrintPaginator(source, report.showFooter);
        }

        private void btn_print_click(object sender, RoutedEventArgs e)
        {
            print(report);
        }

        private void btn_page_setup_click(object sender, RoutedEventArgs e)
        {
            // This also changes the caller's report, and the print button then prints in the
            // toggled orientation.
            report.landscape = !report.landscape;

            refreshDocument();
            btn_page_setup.Content = report.landscape ? "چاپ عمودی" : "چاپ افقی";
        }

        private void btn_close_click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
