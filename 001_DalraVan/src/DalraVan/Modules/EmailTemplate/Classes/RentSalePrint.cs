/*
 * Fills a Word template with contract data and opens the result. The template body arrives as
 * base64 and is loaded into memory. Template bands are rendered first. Variable keys are then
 * replaced in the body and in every header and footer. Party tables are added either through a
 * parties band or at placeholder paragraphs, and the logo image is swapped. Finally the Vazirmatn
 * font references are rewritten to the chosen font. The filled document is saved under a
 * timestamped temp name and handed to the shell.
 */
using DalraVan.Modules.Core;
using DalraVan.Modules.Estate.Classes;
using DalraVan.Modules.Estate.Model.Rent;
using DalraVan.Modules.EmailTemplate.Model;
using DalraVan.Modules.Setting.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Xml.Linq;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace DalraVan.Modules.EmailTemplate.Classes
{
    /// <summary>
    /// The font field is shared by every helper below, and print overwrites it at the start of each
    /// call, so helpers read whatever the latest print chose.
    /// </summary>
    public class RentSalePrint
    {
        /// <summary>
        /// Fallback font name, used only until print reads the template's own font.
        /// </summary>
        protected string font = "Vazirmatnfa";
        public void print(EmailTemplateModel template, System.Collections.ObjectModel.ObservableCollection<RentSaleGroupItem> groupItemClone, Dictionary<string, List<RentCustomerModel>> arrTable)
        {
            // Must run first, because the band builder, the party tables, the labels and
            // applyTemplateFont all read the font field.
            font = template.fontOrDefault();

            // The template body holds the whole .docx as base64, so the document is edited in
            // memory and nothing touches disk until SaveAs.
            byte[] bytes = Convert.FromBase64String(template.body);
            MemoryStream ms = new MemoryStream(bytes);

            DocX doc = DocX.Load(ms);

            List<EmailTemplateItemModel> items = template.items().ToList();
            // Bands are rendered before the variable loop, so the replacements below see the
            // document as the bands left it.
            var builder = new DocXBandGharardad(font);
            builder.render(doc, items);

            // The first item keyed "parties" with a non-empty body decides which party path runs
            // at the branch further down.
            var partiesBand = items.FirstOrDefault(q => q.system_key == "parties" && !string.IsNullOrEmpty(q.body));
            string _docText = doc.Text;

            foreach (RentSaleGroupItem gp in groupItemClone)
            {
                foreach (RentSaleVarItem var in gp.items)
                {
                    // A null value is treated as an empty string, so the checks below never see
                    // null in value.
                    string value = var.value ?? "";

                    if (var.type == "date" && var.value != "")
                    {
                        DateTime dt_ = Carbon.Parse(var.value);
                        value = Carbon.convertToPersionFormat(dt_, "yyyy/MM/dd");
                    }
                    if (var.type == "dateltr" && var.value != "")
                    {
                        DateTime dt_ = Carbon.Parse(var.value);
                        value = Carbon.convertToPersionFormat(dt_, "yyyy/MM/dd");

                        // Reverses the segment order of the Persian date, turning yyyy/MM/dd into
                        // dd/MM/yyyy.
                        value = string.Join("/", value.Split('/').Reverse());
                    }
                    // An empty non-textarea value prints as a run of underscores instead of
                    // nothing. Textarea fields may stay empty.
                    if (value == "" && !var.isTextarea)
                    {
                        value = @"_______";
                    }

                    // The key is matched literally (the regex flag is false). The same key and
                    // value are then applied to each header and footer variant that exists,
                    // because a document may lack any of them.
                    doc.ReplaceText(var.getKey(), value, false, RegexOptions.None);
                    if (doc.Footers != null)
                    {
                        if (doc.Footers.Odd != null)
                        {
                            doc.Footers.Odd.ReplaceText(var.getKey(), value, false, RegexOptions.None);
                        }
                        if (doc.Footers.First != null)
                        {
                            doc.Footers.First.ReplaceText(var.getKey(), value, false, RegexOptions.None);
                        }
                        if (doc.Footers.Even != null)
                        {
                            doc.Footers.Even.ReplaceText(var.getKey(), value, false, RegexOptions.None);
                        }
                    }

                    if (doc.Headers != null)
                    {
                        if (doc.Headers.Odd != null)
                        {
                            doc.Headers.Odd.ReplaceText(var.getKey(), value, false, RegexOptions.None);
                        }
                        if (doc.Headers.First != null)
                        {
                            doc.Headers.First.ReplaceText(var.getKey(), value, false, RegexOptions.None);
                        }
                        if (doc.Headers.Even != null)
                        {
                            doc.Headers.Even.ReplaceText(var.getKey(), value, false, RegexOptions.None);
                        }
                    }
                }
            }

            // The parties band consumes all groups as text, so the dictionary is emptied and the
            // placement loop adds no tables. printDefaultParties returns an empty dictionary when
            // it found {{band_parties}}. It returns the input unchanged when it did not, and the
            // loop then puts each group's table at its own {{key}} paragraph.
            if (partiesBand != null)
            {
                printPartiesBand(doc, partiesBand, arrTable);
                arrTable = new Dictionary<string, List<RentCustomerModel>>();
            }
            else
            {
                arrTable = printDefaultParties(doc, template, arrTable);
            }

            foreach (var itemArr in arrTable)
            {
                // Only the first paragraph containing {{key}} is used, and groups with no such
                // paragraph are skipped.
                var rentCustomerParagraph = doc.Paragraphs.FirstOrDefault(p => p.Text.Contains("{{" + itemArr.Key + "}}"));
                if (rentCustomerParagraph == null)
                {
                    continue;
                }

                // Clears the placeholder text, leaving an empty paragraph that serves as the
                // anchor for the table inserted before it.
                rentCustomerParagraph.RemoveText(0, false); // remove template

                var table = buildPartiesTable(doc, itemArr.Value);
                rentCustomerParagraph.InsertTableBeforeSelf(table);
            }

            // The logo path comes from settings, with an empty default. The image is swapped only
            // when that file exists, and the target is the picture whose embed id is rId7.
            string logoImage = SettingModel.get("EmailTemplate_logo", "");
            var paragraphsLogo = doc.Paragraphs.FirstOrDefault(p => p.Text.Contains("{{logo}}"));
            if (FileSystem.exists(logoImage, true))
            {
                ReplaceImage(doc, logoImage, "rId7");
            }

            // Runs after every insertion, so band text, labels and party tables are also covered.
            applyTemplateFont(doc);

            // The name carries a timestamp to the second, so separate prints normally get distinct
            // files.
            string tempPath = FileSystem.pathTemp("brilatra-amalak-estate-" + Carbon.NowStr("yyyy-MM-dd-HH-mm-ss") + ".docx");

            doc.SaveAs(tempPath);

            // UseShellExecute lets the operating system open the .docx with its associated
            // application. Without it, Process.Start would try to run the file as an executable.
            var psi = new ProcessStartInfo(tempPath) { UseShellExecute = true };
            Process.Start(psi);
        }
        /// <summary>
        /// Used when the template has no parties band. Before the {{band_parties}} paragraph it
        /// inserts, per group in dictionary order, a bold label from BandSystem.sides whose
        /// tableKey matches, then that group's table. A group with no matching side gets a table
        /// with no label.
        /// </summary>
        protected Dictionary<String, List<RentCustomerModel>> printDefaultParties(DocX doc, EmailTemplateModel template, Dictionary<string, List<RentCustomerModel>> arrTable)
        {
            var bandParagraph = doc.Paragraphs.FirstOrDefault(p => p.Text.Contains("{{band_parties}}"));

            if (bandParagraph == null)
            {
                return arrTable;
            }

            // Insertions go before this emptied paragraph, so groups stack above it in iteration
            // order.
            bandParagraph.RemoveText(0, false);

            var _sides = BandSystem.sides(template.type);

            foreach (var itemArr in arrTable)
            {
                var _side = _sides.FirstOrDefault(q => q.tableKey == itemArr.Key);
                if (_side != null)
                {
                    var label_ = bandParagraph.InsertParagraphBeforeSelf(_side.label);
                    label_.Direction = Xceed.Document.NET.Direction.RightToLeft;
                    label_.Alignment = Xceed.Document.NET.Alignment.left;
                    label_.Font(font).FontSize(12).Bold(true);
                }

                var table = buildPartiesTable(doc, itemArr.Value);
                bandParagraph.InsertTableBeforeSelf(table);
            }

            // optional cleanup
            foreach (var key in arrTable.Keys)
                removePlaceholder(doc, key);

            // The empty dictionary tells print that every group was already placed.
            return new Dictionary<string, List<RentCustomerModel>>();
        }

        /// <summary>
        /// Builds 2n+1 rows of seven columns: a header row, then a data row and an address row for
        /// each customer. With two customers there are five rows, startPos is 1 and 3, and the
        /// addresses sit in rows 2 and 4. An empty list gives one blank header row.
        /// </summary>
        protected Table buildPartiesTable(DocX doc, List<RentCustomerModel> items)
        {
            Table table = doc.AddTable(items.Count * 2 + 1, 7);
            table.Design = TableDesign.None;
            // Every outer and inner border is single, size six, black, and TableDesign.None keeps
            // any built-in style from overriding them.
            table.SetBorder(TableBorderType.InsideH, new Border(BorderStyle.Tcbs_single, BorderSize.six, 0, System.Drawing.Color.Black));
            table.SetBorder(TableBorderType.InsideV, new Border(BorderStyle.Tcbs_single, BorderSize.six, 0, System.Drawing.Color.Black));
            table.SetBorder(TableBorderType.Bottom, new Border(BorderStyle.Tcbs_single, BorderSize.six, 0, System.Drawing.Color.Black));
            table.SetBorder(TableBorderType.Top, new Border(BorderStyle.Tcbs_single, BorderSize.six, 0, System.Drawing.Color.Black));
            table.SetBorder(TableBorderType.Left, new Border(BorderStyle.Tcbs_single, BorderSize.six, 0, System.Drawing.Color.Black));
            table.SetBorder(TableBorderType.Right, new Border(BorderStyle.Tcbs_single, BorderSize.six, 0, System.Drawing.Color.Black));

            table.Alignment = Xceed.Document.NET.Alignment.center;

            for (var i = 0; i < items.Count; i++)
            {
                if (i == 0)
                {
                    table.Rows[0].Cells[6].Paragraphs[0].Append("نام").Bold(true);
                    table.Rows[0].Cells[5].Paragraphs[0].Append("نام خانوادگی").Bold(true);
                    table.Rows[0].Cells[1].Paragraphs[0].Append("کدملی/ش.گذرنامه").Bold(true);
                    table.Rows[0].Cells[0].Paragraphs[0].Append("تلفن").Bold(true);

                    // The header wording for columns 4 to 2 follows only the first customer's
                    // is_national flag. Each data row below picks its own fields by its own flag.
                    if (items[i].is_national == true)
                    {
                        table.Rows[0].Cells[4].Paragraphs[0].Append("نام شرکت").Bold(true);
                        table.Rows[0].Cells[3].Paragraphs[0].Append("شماره ثبت").Bold(true);
                        table.Rows[0].Cells[2].Paragraphs[0].Append("شناسه ملی شرکت").Bold(true);
                    }
                    else
                    {
                        table.Rows[0].Cells[4].Paragraphs[0].Append("نام پدر").Bold(true);
                        table.Rows[0].Cells[3].Paragraphs[0].Append("ش.ش/ش.کارت اقامت").Bold(true);
                        table.Rows[0].Cells[2].Paragraphs[0].Append("محل صدور").Bold(true);
                    }
                }

                int startPos = (i + 1) * 2 - 1;

                Row rowBody = table.Rows[startPos];
                rowBody.Cells[6].Paragraphs[0].Append(items[i].name);
                rowBody.Cells[5].Paragraphs[0].Append(items[i].family);
                if (items[i].is_national == true)
                {
                    rowBody.Cells[4].Paragraphs[0].Append(items[i].company_name);
                    rowBody.Cells[3].Paragraphs[0].Append(items[i].registration_number);
                    rowBody.Cells[2].Paragraphs[0].Append(items[i].national_id);
                }
                else
                {
                    rowBody.Cells[4].Paragraphs[0].Append(items[i].father);
                    rowBody.Cells[3].Paragraphs[0].Append(items[i].code);
                    rowBody.Cells[2].Paragraphs[0].Append(items[i].place_issue);
                }

                // Cell 1 holds the national code and, when date_birth is non-null, the Persian
                // birth date on a new line.
                var paragraph = rowBody.Cells[1].Paragraphs[0].Append(items[i].national_code);

                if (items[i].date_birth != null)
                {
                    DateTime dt_ = Carbon.Parse(items[i].date_birth);
                    paragraph.AppendLine().Append(Carbon.convertToPersionFormat(dt_, "yyyy/MM/dd"));
                }

                // Mobile and phone share cell 0, one per line.
                rowBody.Cells[0].Paragraphs[0].Append(items[i].mobile).AppendLine().Append(items[i].phone);

                var rowAddress = table.Rows[startPos+1];
                // Merges all seven cells of the address row into one, so the address spans the
                // full table width.
                rowAddress.MergeCells(0, 6);
                rowAddress.Cells[0].Paragraphs[0].Append("آدرس: ").Bold(true);
                rowAddress.Cells[0].Paragraphs[0].Append(items[i].address);
            }

            // Every paragraph in every cell gets the template font at size 11, right-to-left, with
            // minimal spacing, including cells left empty.
            foreach (var rows in table.Rows)
            {
                foreach (var cell in rows.Cells)
                {
                    foreach (var paragraph in cell.Paragraphs)
                    {
                        paragraph.Font(font).FontSize(11);
                        paragraph.Direction = Xceed.Document.NET.Direction.RightToLeft;
                        paragraph.SpacingBefore(1);
                        paragraph.SpacingAfter(1);
                    }
                }
            }

            // Window autofit stretches the table to the page width.
            table.AutoFit = Xceed.Document.NET.AutoFit.Window;
            return table;
        }
        /// <summary>
        /// Fills the band body with values that BandSystem derives from the party groups, using the
        /// underscore marker for gaps. It renders the result into the {{band_parties}} paragraph,
        /// or if that is absent, into the first paragraph holding any group placeholder. Every
        /// other paragraph holding a group placeholder is cleared, so no raw {{key}} survives. With
        /// no target at all, only the clearing happens.
        /// </summary>
        protected void printPartiesBand(DocX doc, EmailTemplateItemModel band, Dictionary<string, List<RentCustomerModel>> arrTable)
        {
            var replacements = BandSystem.values(arrTable);
            string bodyBand = BandSystem.resolveBody(band.body, replacements, "_______");

            var tableKeyParagraph = arrTable.Keys.Select(key => "{{" + key + "}}").ToList();
            // Each paragraph is listed once even if it contains several keys, so it is cleared
            // once.
            var suspicious = doc.Paragraphs.Where(p => tableKeyParagraph.Any(key => p.Text.Contains(key))).ToList();

            var bandParagraph = doc.Paragraphs.FirstOrDefault(p => p.Text.Contains("{{band_parties}}"));
            if (bandParagraph == null)
            {
                bandParagraph = suspicious.FirstOrDefault();
                // Takes the chosen paragraph out of the list so the clearing loop does not wipe it
                // before the band is rendered into it.
                suspicious.Remove(bandParagraph);
            }

            foreach (var par in suspicious)
            {
                par.RemoveText(0, false);
            }

            if (bandParagraph == null)
            {
                return;
            }

            bandParagraph.RemoveText(0, false);

            new DocXBandGharardad(font).renderBand(bandParagraph, bodyBand);
        }

        /// <summary>
        /// Gathers paragraphs from the body and from every header and footer, then maps each one to
        /// the root of the XML part that contains it. A paragraph with no document falls back to
        /// its own element.
        /// </summary>
        protected void applyTemplateFont(DocX doc)
        {
            var paragraphs = new List<Xceed.Document.NET.Paragraph>(doc.Paragraphs);

            foreach (var header in new[] {
                doc.Headers?.Odd,
                doc.Headers?.Even,
                doc.Headers?.First })
            {
                if (header != null) paragraphs.AddRange(header.Paragraphs);
            }

            foreach (var footer in new[] {
                doc.Footers?.Odd,
                doc.Footers?.Even,
                doc.Footers?.First })
            {
                if (footer != null) paragraphs.AddRange(footer.Paragraphs);
            }

            XNamespace wNs = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
            // Only these four rFonts slots are rewritten, and only when they name Vazirmatn or
            // Vazirmatnfa, so other fonts the template uses stay as they are.
            string[] fontAttrNames = { "ascii", "hAnsi", "cs", "eastAsia" };

            // Distinct compares XElement references, so each part is scanned once even though it
            // owns many paragraphs.
            var docElements = paragraphs
                .Select(p => p.Xml?.Document?.Root ?? p.Xml)
                .Where(r => r != null)
                .Distinct();

            foreach (var docElement in docElements)
            {
                foreach (var rFonts in docElement.Descendants(wNs + "rFonts"))
                {
                    foreach (var attrName in fontAttrNames)
                    {
                        var attr = rFonts.Attribute(wNs + attrName);
                        if (attr != null && (attr.Value == "Vazirmatn" || attr.Value == "Vazirmatnfa"))
                        {
                            attr.Value = font;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears only the first paragraph containing {{key}} and does nothing if there is none.
        /// </summary>
        protected void removePlaceholder(DocX doc, string key)
        {
            Xceed.Document.NET.Paragraph paragraph = doc.Paragraphs.FirstOrDefault(p => p.Text.Contains("{{" + key + "}}"));
            if (paragraph == null)
            {
                return;
            }

            paragraph.RemoveText(0, false);
        }

        /// <summary>
        /// Adds the image to the package, then points every a:blip under doc.Xml whose r:embed
        /// equals replaceKey at the new image's relationship id. Pictures in headers and footers
        /// are outside doc.Xml and are not changed.
        /// </summary>
        public void ReplaceImage(DocX doc, string imagePath, string replaceKey)
        {
            var newImage = doc.AddImage(imagePath);

            // Get the DOCX XML
            XElement root = doc.Xml;

            // DrawingML namespace
            XNamespace a = "http://schemas.openxmlformats.org/drawingml/2006/main";
            XNamespace r = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

            // Find image references
            var blips = root.Descendants(a + "blip");

            foreach (var blip in blips)
            {
                var embedAttr = blip.Attribute(r + "embed");

                if (embedAttr != null && embedAttr.Value == replaceKey)
                {
                    // Replace relationship ID
                    embedAttr.Value = newImage.Id;
                }
            }

            // Save changes
            doc.Xml = root;
        }
    }
}
