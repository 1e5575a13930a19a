// Stand-in for the unserved Xceed DocX library: only the members DalraVan calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.IO.Compression;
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
    /// A .docx held in memory: the package (a zip) is read from a copy of the input, the main part,
    /// headers and footers are edited as XML, and SaveAs writes a new package with the edited parts.
    /// The zip is handled directly: OpenXml's System.IO.Packaging sits in WindowsBase on net48, which
    /// the Mono test host cannot run.
    /// </summary>
    public class Document : Container, IDisposable
    {
        private static readonly XNamespace Rels = "http://schemas.openxmlformats.org/package/2006/relationships";
        private static readonly XNamespace Types = "http://schemas.openxmlformats.org/package/2006/content-types";
        private const string ImageType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image";
        private readonly MemoryStream stream = new MemoryStream();
        private readonly ZipArchive package;
        private readonly string mainPath;
        private readonly XDocument main;
        /// <summary>Parts read as XML (edited in place) and new binary parts, by path in the package.</summary>
        private readonly Dictionary<string, XDocument> parts = new Dictionary<string, XDocument>();
        private readonly Dictionary<string, byte[]> added = new Dictionary<string, byte[]>();

        protected Document(Stream input)
        {
            input.CopyTo(stream);
            stream.Position = 0;
            package = new ZipArchive(stream, ZipArchiveMode.Read, true);
            mainPath = Relations("").First(r => ((string)r.Attribute("Type")).EndsWith("/officeDocument")).Attribute("Target").Value.TrimStart('/');
            main = Load(mainPath);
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
            string folder = PartFolder(mainPath), name;
            int n = 1;
            do name = "media/image-added" + n++ + "." + extension; while (Exists(folder + name));
            added[folder + name] = File.ReadAllBytes(filename);
            XDocument relations = Load(RelationsPath(mainPath), new XElement(Rels + "Relationships"));
            n = 1;
            string id;
            do id = "rIdImage" + n++; while (relations.Root.Elements(Rels + "Relationship").Any(r => (string)r.Attribute("Id") == id));
            relations.Root.Add(new XElement(Rels + "Relationship", new XAttribute("Id", id), new XAttribute("Type", ImageType), new XAttribute("Target", name)));
            XDocument types = Load("[Content_Types].xml");
            if (!types.Root.Elements(Types + "Default").Any(d => string.Equals((string)d.Attribute("Extension"), extension, StringComparison.OrdinalIgnoreCase)))
                types.Root.AddFirst(new XElement(Types + "Default", new XAttribute("Extension", extension), new XAttribute("ContentType", "image/" + (extension == "jpg" ? "jpeg" : extension == "tif" ? "tiff" : extension))));
            return new Image(id);
        }

        public void SaveAs(string filename)
        {
            using (var output = new ZipArchive(File.Create(filename), ZipArchiveMode.Create))
            {
                foreach (ZipArchiveEntry entry in package.Entries)
                {
                    if (parts.ContainsKey(entry.FullName) || added.ContainsKey(entry.FullName)) continue;
                    using (Stream from = entry.Open(), to = output.CreateEntry(entry.FullName).Open())
                        from.CopyTo(to);
                }
                foreach (KeyValuePair<string, XDocument> part in parts)
                    using (Stream to = output.CreateEntry(part.Key).Open())
                        part.Value.Save(to, SaveOptions.DisableFormatting);
                foreach (KeyValuePair<string, byte[]> part in added)
                    using (Stream to = output.CreateEntry(part.Key).Open())
                        to.Write(part.Value, 0, part.Value.Length);
            }
        }

        public void Dispose()
        {
            package.Dispose();
            stream.Dispose();
        }

        private bool Exists(string path) => package.GetEntry(path) != null || added.ContainsKey(path);

        private XDocument Load(string path, XElement empty = null)
        {
            if (!parts.TryGetValue(path, out XDocument xml))
            {
                ZipArchiveEntry entry = package.GetEntry(path);
                if (entry == null && empty == null) throw new FileNotFoundException("Part missing from the package", path);
                if (entry == null) xml = new XDocument(empty);
                else using (Stream partStream = entry.Open()) xml = XDocument.Load(partStream, LoadOptions.PreserveWhitespace);
                parts[path] = xml;
            }
            return xml;
        }

        private static string PartFolder(string path) => path.Contains("/") ? path.Substring(0, path.LastIndexOf('/') + 1) : "";

        private static string RelationsPath(string path) => PartFolder(path) + "_rels/" + path.Substring(PartFolder(path).Length) + ".rels";

        private IEnumerable<XElement> Relations(string path)
        {
            string rels = path == "" ? "_rels/.rels" : RelationsPath(path);
            return package.GetEntry(rels) == null && !parts.ContainsKey(rels) ? Enumerable.Empty<XElement>() : Load(rels).Root.Elements(Rels + "Relationship");
        }

        private T Part<T>(string kind, string type) where T : Container, new()
        {
            string id = (string)Xml.Descendants(W + "sectPr").Elements(W + kind + "Reference")
                .LastOrDefault(e => (string)e.Attribute(W + "type") == type)?.Attribute(R + "id");
            string target = (string)Relations(mainPath).FirstOrDefault(r => (string)r.Attribute("Id") == id)?.Attribute("Target");
            return target == null ? null : new T { Xml = Load(target.StartsWith("/") ? target.Substring(1) : PartFolder(mainPath) + target).Root };
        }
    }
}
