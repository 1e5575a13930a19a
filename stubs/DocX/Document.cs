// Stand-in for the unserved Xceed DocX library: only the members DalraVan calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using static Xceed.Document.NET.Wml;

namespace Xceed.Document.NET
{
    /// <summary>A piece of WordprocessingML holding paragraphs: the body, a header or a footer.</summary>
    public abstract class Container
    {
        public virtual XElement Xml { get; set; }

        /// <summary>Every paragraph, those in table cells included.</summary>
        public List<Paragraph> Paragraphs => Xml.Descendants(W + "p").Select(p => new Paragraph(p)).ToList();

        /// <summary>Replaces searchValue taken literally (options such as IgnoreCase apply) in every paragraph.</summary>
        public void ReplaceText(string searchValue, string newValue, bool trackChanges = false, RegexOptions options = RegexOptions.None)
        {
            if (string.IsNullOrEmpty(searchValue)) return;
            foreach (Paragraph paragraph in Paragraphs)
                paragraph.ReplaceText(searchValue, newValue ?? "", options);
        }
    }

    public class Header : Container { }

    public class Footer : Container { }

    /// <summary>The headers named by the document's section properties; a missing kind is null.</summary>
    public class Headers
    {
        public Header Odd { get; internal set; }
        public Header Even { get; internal set; }
        public Header First { get; internal set; }
    }

    public class Footers
    {
        public Footer Odd { get; internal set; }
        public Footer Even { get; internal set; }
        public Footer First { get; internal set; }
    }

    public class Image
    {
        internal Image(string id) { Id = id; }

        /// <summary>The relationship id of the picture in the main document part.</summary>
        public string Id { get; }
    }

    /// <summary>
    /// A .docx held in memory: the package is opened on a copy of the input, the main part, headers
    /// and footers are edited as XML and written back to the package by SaveAs.
    /// </summary>
    public class Document : Container, IDisposable
    {
        private readonly MemoryStream stream = new MemoryStream();
        private readonly WordprocessingDocument package;
        private readonly XDocument main;
        private readonly Dictionary<OpenXmlPart, XDocument> parts = new Dictionary<OpenXmlPart, XDocument>();

        protected Document(Stream input)
        {
            input.CopyTo(stream);
            package = WordprocessingDocument.Open(stream, true);
            main = Load(package.MainDocumentPart);
            Headers = new Headers { Odd = Part<Header>("header", "default"), Even = Part<Header>("header", "even"), First = Part<Header>("header", "first") };
            Footers = new Footers { Odd = Part<Footer>("footer", "default"), Even = Part<Footer>("footer", "even"), First = Part<Footer>("footer", "first") };
        }

        /// <summary>The w:body element of the main part; setting it replaces the body.</summary>
        public override XElement Xml
        {
            get => main.Root.Element(W + "body");
            set { if (value != Xml) Xml.ReplaceWith(value); }
        }

        /// <summary>The body text, one line per paragraph.</summary>
        public string Text => string.Join("\n", Paragraphs.Select(p => p.Text));

        public Headers Headers { get; }

        public Footers Footers { get; }

        /// <summary>A new table, outside the document until a paragraph inserts it; its columns share the text width.</summary>
        public Table AddTable(int rowCount, int columnCount)
        {
            XElement section = Xml.Element(W + "sectPr");
            XElement size = section?.Element(W + "pgSz"), margin = section?.Element(W + "pgMar");
            int textWidth = ((int?)size?.Attribute(W + "w") ?? 11906) - ((int?)margin?.Attribute(W + "left") ?? 1440) - ((int?)margin?.Attribute(W + "right") ?? 1440);
            int width = textWidth / columnCount;
            var table = new XElement(W + "tbl",
                new XElement(W + "tblPr", new XElement(W + "tblW", new XAttribute(W + "w", 0), new XAttribute(W + "type", "auto"))),
                new XElement(W + "tblGrid", Enumerable.Range(0, columnCount).Select(c => new XElement(W + "gridCol", new XAttribute(W + "w", width)))),
                Enumerable.Range(0, rowCount).Select(r => new XElement(W + "tr", Enumerable.Range(0, columnCount).Select(c => new XElement(W + "tc",
                    new XElement(W + "tcPr", new XElement(W + "tcW", new XAttribute(W + "w", width), new XAttribute(W + "type", "dxa"))),
                    new XElement(W + "p"))))));
            return new Table(table);
        }

        /// <summary>Adds the picture file as an image part of the main part.</summary>
        public Image AddImage(string filename)
        {
            string extension = Path.GetExtension(filename).TrimStart('.').ToLowerInvariant();
            ImagePart image = package.MainDocumentPart.AddImagePart("image/" + (extension == "jpg" ? "jpeg" : extension == "tif" ? "tiff" : extension));
            using (FileStream file = File.OpenRead(filename))
                image.FeedData(file);
            return new Image(package.MainDocumentPart.GetIdOfPart(image));
        }

        public void SaveAs(string filename)
        {
            foreach (KeyValuePair<OpenXmlPart, XDocument> part in parts)
                using (Stream partStream = part.Key.GetStream(FileMode.Create, FileAccess.Write))
                    part.Value.Save(partStream, SaveOptions.DisableFormatting);
            package.Save();
            File.WriteAllBytes(filename, stream.ToArray());
        }

        public void Dispose()
        {
            package.Dispose();
            stream.Dispose();
        }

        private XDocument Load(OpenXmlPart part)
        {
            if (!parts.TryGetValue(part, out XDocument xml))
                using (Stream partStream = part.GetStream())
                    parts[part] = xml = XDocument.Load(partStream, LoadOptions.PreserveWhitespace);
            return xml;
        }

        private T Part<T>(string kind, string type) where T : Container, new()
        {
            string id = (string)Xml.Descendants(W + "sectPr").Elements(W + kind + "Reference")
                .LastOrDefault(e => (string)e.Attribute(W + "type") == type)?.Attribute(R + "id");
            return id == null ? null : new T { Xml = Load(package.MainDocumentPart.GetPartById(id)).Root };
        }
    }
}
