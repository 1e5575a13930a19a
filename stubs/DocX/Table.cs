// Stand-in for the unserved Xceed DocX library: only the members DalraVan calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static Xceed.Document.NET.Wml;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Xceed's TableDesign lists many built-in designs; this stub keeps only None and TableGrid.
    /// </summary>
    public enum TableDesign { None, TableGrid }

    public enum AutoFit { Window }

    public enum TableBorderType { Top, Bottom, Left, Right, InsideH, InsideV }

    /// <summary>Tcbs_single is written as the w:val "single".</summary>
    public enum BorderStyle { Tcbs_single }

    /// <summary>The value is the w:sz of the line, in eighths of a point.</summary>
    public enum BorderSize { six = 6 }

    public class Border
    {
        internal readonly BorderStyle style;
        internal readonly BorderSize size;
        internal readonly int space;
        internal readonly System.Drawing.Color color;

        public Border(BorderStyle style, BorderSize size, int space, System.Drawing.Color color)
        {
            this.style = style;
            this.size = size;
            this.space = space;
            this.color = color;
        }
    }

    /// <summary>A w:tbl element; made by Document.AddTable and placed by Paragraph.InsertTable*Self.</summary>
    public class Table
    {
        internal readonly XElement Xml;

        internal Table(XElement xml) { Xml = xml; }

        private XElement Properties => Child(Xml, "tblPr", First);

        public List<Row> Rows => Xml.Elements(W + "tr").Select(r => new Row(r)).ToList();

        /// <summary>None takes away style and borders; TableGrid draws single lines around and between all cells.</summary>
        public TableDesign Design
        {
            set
            {
                Properties.Elements(W + "tblStyle").Remove();
                Properties.Elements(W + "tblBorders").Remove();
                if (value == TableDesign.TableGrid)
                    foreach (TableBorderType type in Enum.GetValues(typeof(TableBorderType)))
                        SetBorder(type, new Border(BorderStyle.Tcbs_single, BorderSize.six, 0, System.Drawing.Color.Black));
            }
        }

        /// <summary>
        /// Alignment can only be set in this stub, whereas Xceed's Table.Alignment can also be
        /// read.
        /// </summary>
        public Alignment Alignment { set => Child(Properties, "jc", TblPr).SetAttributeValue(W + "val", value.ToString()); }

        /// <summary>Window: the table and its cells take their share of the full text width.</summary>
        public AutoFit AutoFit
        {
            set
            {
                XElement tblW = Child(Properties, "tblW", TblPr);
                tblW.SetAttributeValue(W + "w", 5000);
                tblW.SetAttributeValue(W + "type", "pct");
                int columns = Math.Max(1, Xml.Elements(W + "tblGrid").Elements(W + "gridCol").Count());
                foreach (XElement tc in Xml.Elements(W + "tr").Elements(W + "tc"))
                {
                    XElement tcPr = Child(tc, "tcPr", First);
                    int span = (int?)tcPr.Element(W + "gridSpan")?.Attribute(W + "val") ?? 1;
                    XElement tcW = Child(tcPr, "tcW", TcPr);
                    tcW.SetAttributeValue(W + "w", 5000 * span / columns);
                    tcW.SetAttributeValue(W + "type", "pct");
                }
            }
        }

        public void SetBorder(TableBorderType borderType, Border border)
        {
            string name = char.ToLowerInvariant(borderType.ToString()[0]) + borderType.ToString().Substring(1);
            XElement line = Child(Child(Properties, "tblBorders", TblPr), name, TblBorders);
            line.SetAttributeValue(W + "val", border.style.ToString().Substring("Tcbs_".Length));
            line.SetAttributeValue(W + "sz", (int)border.size);
            line.SetAttributeValue(W + "space", border.space);
            line.SetAttributeValue(W + "color", $"{border.color.R:X2}{border.color.G:X2}{border.color.B:X2}");
        }
    }

    public class Row
    {
        private readonly XElement xml;

        internal Row(XElement xml) { this.xml = xml; }

        public List<Cell> Cells => xml.Elements(W + "tc").Select(c => new Cell(c)).ToList();

        /// <summary>Cells startIndex..endIndex become one cell spanning their grid columns; their text moves into it.</summary>
        public void MergeCells(int startIndex, int endIndex)
        {
            List<XElement> cells = xml.Elements(W + "tc").ToList();
            XElement first = cells[startIndex];
            int span = 0, width = 0;
            for (int i = startIndex; i <= endIndex; i++)
            {
                XElement tcPr = cells[i].Element(W + "tcPr");
                span += (int?)tcPr?.Element(W + "gridSpan")?.Attribute(W + "val") ?? 1;
                width += (int?)tcPr?.Element(W + "tcW")?.Attribute(W + "w") ?? 0;
                if (i == startIndex) continue;
                first.Add(cells[i].Elements(W + "p").Where(p => new Paragraph(p).Text != ""));
                cells[i].Remove();
            }
            XElement firstPr = Child(first, "tcPr", First);
            Child(firstPr, "tcW", TcPr).SetAttributeValue(W + "w", width);
            Child(firstPr, "gridSpan", TcPr).SetAttributeValue(W + "val", span);
        }
    }

    public class Cell
    {
        private readonly XElement xml;

        internal Cell(XElement xml) { this.xml = xml; }

        public List<Paragraph> Paragraphs => xml.Elements(W + "p").Select(p => new Paragraph(p)).ToList();
    }
}
