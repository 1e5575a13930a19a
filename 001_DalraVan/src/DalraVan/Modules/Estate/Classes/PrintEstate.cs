/*
 * Prints estate records through the WPF print dialog on A4 or A5 portrait paper. The single-record
 * helpers wrap one estate in a list for print, which sets the ticket, waits for confirmation and
 * then builds a FixedDocument with one page per estate, each holding a PrintEstateSingle control
 * stamped with the date and time.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Estate.Model.Estate;
using DalraVan.Modules.Estate.Views.Estate.UserControls;
using System;
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace DalraVan.Modules.Estate.Classes
{
    public class PrintEstate
    {
        public void printA4(EstateModel estate)
        {
            print(new List<EstateModel>() { estate }, "a4");
        }

        public void printA5(EstateModel estate)
        {
            print(new List<EstateModel>() { estate }, "a5");
        }

        public void print(List<EstateModel> estates, string page = "a4")
        {
            PrintDialog printDialog = new PrintDialog();
            // Any page value other than "a5" falls back to A4, here and in CreateDocument.
            printDialog.PrintTicket.PageMediaSize = new PageMediaSize(page == "a5" ? PageMediaSizeName.ISOA5 : PageMediaSizeName.ISOA4);
            printDialog.PrintTicket.PageOrientation = PageOrientation.Portrait;

            // ShowDialog returns a nullable bool, so cancelling or closing the dialog skips
            // building the document.
            if (printDialog.ShowDialog() == true)
            {
                // ساخت FixedDocument
                FixedDocument fixedDoc = CreateDocument(estates, page);

                // چاپ سند
                printDialog.PrintDocument(fixedDoc.DocumentPaginator, "چاپ");
            }
        }

        private FixedDocument CreateDocument(List<EstateModel> items, string pagePaper = "a4")
        {
            FixedDocument fixedDoc = new FixedDocument();

            // اندازه A4 در 96 DPI (عرض × ارتفاع)
            Size paperSize = new Size(793, 1122);

            // تغییر سایز به a5
            if (pagePaper == "a5")
            {
                paperSize = new Size(559, 793);
            }

            // Sizes are WPF units of 1/96 inch, so 210 × 297 mm becomes about 793 × 1122 and 148 ×
            // 210 mm about 559 × 793.
            fixedDoc.DocumentPaginator.PageSize = paperSize;

            // Read once before the loop, so every page of a batch shows the same date and time.
            string date = Carbon.NowPersionStrDate("yyyy-MM-dd");
            string time = Carbon.NowStrTime("HH:mm:ss");

            foreach (var item in items)
            {
                FixedPage fixedPage = new FixedPage();
                fixedPage.Width = paperSize.Width;
                fixedPage.Height = paperSize.Height;

                // کنترل شما را درون صفحه اضافه کنید
                var userControl = new PrintEstateSingle(item);
                userControl.print_date.Text = date;
                userControl.print_time.Text = time;

                if (pagePaper == "a5")
                {
                    Size sourceSize = new Size(793, 1122);   // ابعاد اصلی UserControl
                    Size targetSize = new Size(559, 793);    // ابعاد هدف (مثلاً A5)

                    // محاسبه ضریب scale برای هر بعد
                    double scaleX = targetSize.Width / sourceSize.Width;
                    // Worked example: scaleX = 559/793 ≈ 0.705 and scaleY = 793/1122 ≈ 0.707, so
                    // the smaller 0.705 is used for both axes.
                    double scaleY = targetSize.Height / sourceSize.Height;

                    // Scale را همسان نگه می‌داریم (حفظ نسبت)
                    double scale = Math.Min(scaleX, scaleY);

                    // اعمال تبدیل
                    userControl.LayoutTransform = new ScaleTransform(scale, scale);
                }


                // Never shown on screen, the control is measured and arranged by hand so it has a
                // layout before going onto the page.
                userControl.Measure(paperSize);
                userControl.Arrange(new Rect(new Point(0, 0), paperSize));

                fixedPage.Children.Add(userControl);

                PageContent pageContent = new PageContent();
                ((IAddChild)pageContent).AddChild(fixedPage);

                fixedDoc.Pages.Add(pageContent);
            }

            return fixedDoc;
        }

    }
}
