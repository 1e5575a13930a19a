// Stand-in for the unserved Xceed DocX library: only the members DalraVan calls.
// WordprocessingML names and a helper that adds a property element in the order the schema asks for.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Xceed.Document.NET
{
    internal static class Wml
    {
        public static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        public static readonly XNamespace R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        public static readonly string[] RPr = ("rStyle rFonts b bCs i iCs caps smallCaps strike dstrike outline shadow emboss imprint noProof snapToGrid " +
            "vanish webHidden color spacing w kern position sz szCs highlight u effect bdr shd fitText vertAlign rtl cs em lang eastAsianLayout specVanish oMath").Split(' ');
        public static readonly string[] PPr = ("pStyle keepNext keepLines pageBreakBefore framePr widowControl numPr suppressLineNumbers pBdr shd tabs suppressAutoHyphens " +
            "kinsoku wordWrap overflowPunct topLinePunct autoSpaceDE autoSpaceDN bidi adjustRightInd snapToGrid spacing ind contextualSpacing mirrorIndents " +
            "suppressOverlap jc textDirection textAlignment textboxTightWrap outlineLvl divId cnfStyle rPr sectPr pPrChange").Split(' ');
        public static readonly string[] TblPr = ("tblStyle tblpPr tblOverlap bidiVisual tblStyleRowBandSize tblStyleColBandSize tblW jc tblCellSpacing tblInd tblBorders " +
            "shd tblLayout tblCellMar tblLook tblCaption tblDescription").Split(' ');
        public static readonly string[] TblBorders = "top left start bottom right end insideH insideV".Split(' ');
        public static readonly string[] TcPr = "cnfStyle tcW gridSpan hMerge vMerge tcBorders shd noWrap tcMar textDirection tcFitText vAlign hideMark".Split(' ');
        // rPr, pPr, tcPr and tblPr are the first child of their parent.
        public static readonly string[] First = { "rPr", "pPr", "tcPr", "tblPr" };

        /// <summary>The w:name child of parent, added before the first sibling that the schema order puts after it.</summary>
        public static XElement Child(XElement parent, string name, string[] order)
        {
            XElement child = parent.Element(W + name);
            if (child != null) return child;
            child = new XElement(W + name);
            int rank = Array.IndexOf(order, name);
            XElement next = parent.Elements().FirstOrDefault(e => Rank(e, order) > rank);
            if (next != null) next.AddBeforeSelf(child); else parent.Add(child);
            return child;
        }

        private static int Rank(XElement e, string[] order)
        {
            int i = e.Name.Namespace == W ? Array.IndexOf(order, e.Name.LocalName) : -1;
            return i < 0 ? order.Length : i;
        }

        public static XElement Text(string text)
        {
            return new XElement(W + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), text ?? "");
        }
    }
}
