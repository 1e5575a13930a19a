// Stand-in for the unserved Xceed DocX library: only the members DalraVan calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using static Xceed.Document.NET.Wml;

namespace Xceed.Document.NET
{
    /// <summary>
    /// Only left and center exist in this stub; Xceed's Alignment also has right and both.
    /// </summary>
    public enum Alignment { left, center }

    /// <summary>
    /// Only RightToLeft exists in this stub; Xceed's Direction also has LeftToRight.
    /// </summary>
    public enum Direction { RightToLeft }

    /// <summary>
    /// Only singleLine exists in this stub; Xceed's UnderlineStyle has many more, such as
    /// doubleLine and dotted.
    /// </summary>
    public enum UnderlineStyle { singleLine }

    /// <summary>
    /// A w:p element. The formatting methods apply to the run appended last through this object;
    /// before any Append they apply to every run of the paragraph and to its paragraph mark.
    /// </summary>
    public class Paragraph
    {
        private XElement last;

        internal Paragraph(XElement xml) { Xml = xml; }

        public XElement Xml { get; }

        /// <summary>The paragraph's own text: w:t, with w:tab as '\t' and w:br as '\n' (nested text boxes excluded).</summary>
        public string Text => string.Concat(Own().Select(e => e.Name == W + "t" ? e.Value : e.Name == W + "tab" ? "\t" : "\n"));

        public Alignment Alignment { set => Child(Child(Xml, "pPr", First), "jc", PPr).SetAttributeValue(W + "val", value.ToString()); }

        public Direction Direction { set => Child(Child(Xml, "pPr", First), "bidi", PPr); }

        public Paragraph Append(string text)
        {
            Xml.Add(last = new XElement(W + "r", Wml.Text(text)));
            return this;
        }

        public Paragraph AppendLine()
        {
            Xml.Add(last = new XElement(W + "r", new XElement(W + "br")));
            return this;
        }

        public Paragraph Bold(bool isBold = true) => Run(isBold ? null : "0", "b", "bCs");

        public Paragraph Italic(bool isItalic) => Run(isItalic ? null : "0", "i", "iCs");

        public Paragraph UnderlineStyle(UnderlineStyle underlineStyle) => Run(underlineStyle.ToString().Replace("Line", ""), "u");

        public Paragraph FontSize(double fontSize) => Run(((int)Math.Round(fontSize * 2)).ToString(), "sz", "szCs");

        public Paragraph Color(System.Drawing.Color color) => Run($"{color.R:X2}{color.G:X2}{color.B:X2}", "color");

        public Paragraph Font(string fontName)
        {
            foreach (XElement rPr in RunProperties())
                foreach (string attr in new[] { "ascii", "hAnsi", "cs", "eastAsia" })
                    Child(rPr, "rFonts", RPr).SetAttributeValue(W + attr, fontName);
            return this;
        }

        public Paragraph SpacingBefore(double spacingBefore) => Spacing("before", spacingBefore);

        public Paragraph SpacingAfter(double spacingAfter) => Spacing("after", spacingAfter);

        /// <summary>Removes the text from index to the end; other run content (pictures, fields) stays.</summary>
        public void RemoveText(int index, bool trackChanges = false)
        {
            int pos = 0;
            foreach (XElement e in Own().ToList())
            {
                int length = e.Name == W + "t" ? e.Value.Length : 1;
                if (pos + length > index)
                {
                    if (pos < index) e.Value = e.Value.Substring(0, index - pos);
                    else e.Remove();
                }
                pos += length;
            }
        }

        public Table InsertTableBeforeSelf(Table table)
        {
            Xml.AddBeforeSelf(table.Xml);
            return table;
        }

        public Table InsertTableAfterSelf(Table table)
        {
            Xml.AddAfterSelf(table.Xml);
            return table;
        }

        public Paragraph InsertParagraphBeforeSelf(string text)
        {
            var p = new XElement(W + "p", new XElement(W + "r", Wml.Text(text)));
            Xml.AddBeforeSelf(p);
            return new Paragraph(p);
        }

        /// <summary>
        /// Replaces literal matches of search in the joined text of the paragraph's w:t elements, so a
        /// placeholder that Word split over several runs is still found; the new text takes the
        /// formatting of the run where the match starts.
        /// </summary>
        internal void ReplaceText(string search, string newValue, RegexOptions options)
        {
            List<XElement> texts = Own().Where(e => e.Name == W + "t").ToList();
            var starts = new int[texts.Count];
            var lengths = new int[texts.Count];
            var all = new StringBuilder();
            for (int i = 0; i < texts.Count; i++)
            {
                starts[i] = all.Length;
                lengths[i] = texts[i].Value.Length;
                all.Append(texts[i].Value);
            }
            foreach (Match m in Regex.Matches(all.ToString(), Regex.Escape(search), options).Cast<Match>().Reverse())
            {
                for (int i = texts.Count - 1; i >= 0; i--)
                {
                    int from = Math.Max(m.Index, starts[i]), to = Math.Min(m.Index + m.Length, starts[i] + lengths[i]);
                    if (from >= to) continue;
                    string value = texts[i].Value;
                    texts[i].Value = value.Substring(0, from - starts[i]) + (from == m.Index ? newValue : "") + value.Substring(to - starts[i]);
                    texts[i].SetAttributeValue(XNamespace.Xml + "space", "preserve");
                }
            }
        }

        private IEnumerable<XElement> Own()
        {
            return Xml.Descendants().Where(e => e.Parent.Name == W + "r"
                && (e.Name == W + "t" || e.Name == W + "tab" || e.Name == W + "br")
                && e.Ancestors(W + "p").First() == Xml);
        }

        private List<XElement> RunProperties()
        {
            if (last != null) return new List<XElement> { Child(last, "rPr", First) };
            List<XElement> runs = Xml.Descendants(W + "r").Where(r => r.Ancestors(W + "p").First() == Xml).ToList();
            List<XElement> list = runs.Select(r => Child(r, "rPr", First)).ToList();
            list.Add(Child(Child(Xml, "pPr", First), "rPr", PPr));
            return list;
        }

        private Paragraph Run(string val, params string[] names)
        {
            foreach (XElement rPr in RunProperties())
                foreach (string name in names)
                    Child(rPr, name, RPr).SetAttributeValue(W + "val", val);
            return this;
        }

        private Paragraph Spacing(string side, double points)
        {
            Child(Child(Xml, "pPr", First), "spacing", PPr).SetAttributeValue(W + side, (int)Math.Round(points * 20));
            return this;
        }
    }
}
