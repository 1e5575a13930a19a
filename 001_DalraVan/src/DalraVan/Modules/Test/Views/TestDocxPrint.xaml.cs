/*
 * Fills a Word template with sample data as soon as the window is created. It loads temp.docx,
 * replaces a name placeholder, and uses the paragraph holding a list placeholder as the anchor for
 * a two-column customer table. It then saves the result under a separate file name and opens it
 * through the shell.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Linq;
using Xceed.Document.NET;
using Xceed.Words.NET;
using System.Diagnostics;
using DalraVan.Modules.Core;
using System.Runtime.CompilerServices;


namespace DalraVan.Modules.Test.Views
{
	public partial class TestDocxPrint : Window
	{
		public TestDocxPrint()
		{
			InitializeComponent();


			string tempFilePath = FileSystem.path("temp-save.docx");

			DocX doc = DocX.Load(FileSystem.path("temp.docx"));

			doc.ReplaceText("]نام[", "علی محمدی");

			List<Customer> customers = new List<Customer>
			{
				new Customer { Name = "علی محمدی", Phone = "09120001111" },
				new Customer { Name = "رضا حسینی", Phone = "09123334444" },
				new Customer { Name = "سمیه احمدی", Phone = "09125556666" }
			};


			string placeHolder = "[لیست اجاره نامه ها]";

			var ph = doc.Paragraphs.First(p => p.Text.Contains(placeHolder));

			if (ph != null)
			{
				// Removes the paragraph's text from index 0 to the end, so the placeholder
				// disappears while the paragraph stays as the anchor for the table.
				ph.RemoveText(0);

				// جدول با ردیف برای هر مشتری + هدر
				Xceed.Document.NET.Table table = doc.AddTable(customers.Count + 1, 2);
				table.Design = TableDesign.TableGrid;                  // قالب آماده

				// Row 0 is the header, so customer i goes in row i + 1; three customers give a
				// four-row table.
				table.Rows[0].Cells[0].Paragraphs[0].Append("نام مشتری").Bold();
				table.Rows[0].Cells[1].Paragraphs[0].Append("شماره تماس").Bold();

				for (int i = 0; i < customers.Count; i++)
				{
					table.Rows[i + 1].Cells[0].Paragraphs[0].Append(customers[i].Name);
					table.Rows[i + 1].Cells[1].Paragraphs[0].Append(customers[i].Phone);
				}

				// The table is created detached and appears in the document only once it is
				// inserted after the placeholder paragraph.
				ph.InsertTableAfterSelf(table);
			}

			// ذخیره فایل در یک مسیر جدید
			doc.SaveAs(tempFilePath);

			// باز کردن خودکار فایل در Word
			Process.Start(new ProcessStartInfo(tempFilePath)
			{
				UseShellExecute = true
			});
		}

		/// <summary>
		/// The sample rows written into the generated table.
		/// </summary>
		public class Customer
		{
			public string Name { get; set; }
			public string Phone { get; set; }
		}
	}
}
