using DalraVan.Modules.Core;
using DalraVan.Modules.Print.Model;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace DalraVan.Modules.Print.Classes
{
    // صفحه‌بندی سند با حاشیه پایین هر صفحه (شماره صفحه و تاریخ)
    // حاشیه پایین جدا از محتوای صفحه رزرو می‌شود تا روی متن نیفتد
    public class PrintPaginator : DocumentPaginator
    {
        protected DocumentPaginator source;
        protected bool showFooter;

        protected string dateText;

        protected double footerHeight = 28;

        public PrintPaginator(DocumentPaginator source, bool showFooter = true)
        {
            this.source = source;
            this.showFooter = showFooter;

            // The date is taken once, so every page of one print shows the same date even if
            // printing runs past midnight.
            dateText = Carbon.convertToPersionFormat(Carbon.Now(), "yyyy/MM/dd");

            // ارتفاع صفحه منبع به اندازه حاشیه پایین کم می‌شود
            if (showFooter)
            {
                var size = source.PageSize;
                source.PageSize = new Size(size.Width, size.Height - footerHeight);
            }
        }

        public override bool IsPageCountValid
        {
            get { return source.IsPageCountValid; }
        }

        public override int PageCount
        {
            get { return source.PageCount; }
        }

        public override Size PageSize
        {
            // Reading PageSize gives the reduced content height, not the full page with footer.
            get { return source.PageSize; }
            set { source.PageSize = value; }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return source.Source; }
        }

        // ساخت یک صفحه به همراه حاشیه پایین
        public override DocumentPage GetPage(int pageNumber)
        {
            var page = source.GetPage(pageNumber);
            if (!showFooter) return page;

            var visual = new ContainerVisual();
            visual.Children.Add(page.Visual);
            // The footer is drawn relative to the page's ContentBox, so it sits just below the
            // content, in the space freed in the constructor.
            visual.Children.Add(footer(pageNumber, page.ContentBox));

            // اندازه صفحه به همراه ارتفاع حاشیه پایین
            var size = new Size(page.Size.Width, page.Size.Height + footerHeight);

            return new DocumentPage(visual, size, page.BleedBox, page.ContentBox);
        }

        // حاشیه پایین یک صفحه
        protected Visual footer(int pageNumber, Rect content)
        {
            var visual = new DrawingVisual();

            using (var dc = visual.RenderOpen())
            {
                // The rule is 8 units under the content and the text 6 units under the rule; with
                // the 10-point text this fits within the 28-unit footerHeight.
                var y = content.Bottom + 8;
                var pen = new Pen(new SolidColorBrush(Color.FromRgb(222, 226, 230)), 0.7);

                dc.DrawLine(pen, new Point(content.Left, y), new Point(content.Right, y));

                // pageNumber is zero-based, hence +1. PageCount is read from the source, so it is
                // only final once pagination has completed, so the count is computed first.
                if (!source.IsPageCountValid) source.ComputePageCount();
                var pageText = text("صفحه " + (pageNumber + 1) + " از " + PageCount);
                var dateDraw = text("تاریخ چاپ: " + dateText);

                dc.DrawText(pageText, new Point(content.Left, y + 6));
                dc.DrawText(dateDraw, new Point(content.Right - dateDraw.Width, y + 6));
            }

            return visual;
        }

        // ساخت متن حاشیه
        protected FormattedText text(string value)
        {
            // Text is laid out left-to-right, so its Width is measured correctly for
            // right-aligning the date against content.Right.
            return new FormattedText(value, System.Globalization.CultureInfo.GetCultureInfo("fa-IR"),
                FlowDirection.LeftToRight, new Typeface(PrintDocumentBuilder.font, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                10, Brushes.Gray);
        }
    }
}
