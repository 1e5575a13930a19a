using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace DalraVan.Modules.ExcelTransfer.Classes {
    /// <summary>
    /// Reads and writes .xlsx files (a zip of SpreadsheetML parts) as ExcelSheet lists, text cells only.
    /// </summary>
    public static class ExcelDocument {
        private static readonly XNamespace main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
        private static readonly XNamespace rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private static readonly XNamespace pkg = "http://schemas.openxmlformats.org/package/2006/relationships";

        /// <summary>
        /// Every sheet in workbook order; each row and cell sits at the index its reference gives
        /// (row 1 and column A are index 0), gaps filled with empty values.
        /// </summary>
        public static List<ExcelSheet> read(string path) {
            var result = new List<ExcelSheet>();
            // Shared read, so a file still open in Excel can be read.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Read)) {
                // First throws if the package has no officeDocument relation.
                string book = relations(zip, "").First(q => q.Key.EndsWith("/officeDocument")).Value;
                var bookRelations = relations(zip, book);
                var shared = new List<string>();
                // With no shared strings part, Value is null and the list stays empty.
                var sharedPart = bookRelations.FirstOrDefault(q => q.Key.EndsWith("/sharedStrings")).Value;
                if (sharedPart != null) shared = kids(load(zip, sharedPart).Root, "si").Select(itemText).ToList();
                // The sheet parts are keyed by relationship Id; a duplicate Id makes ToDictionary
                // throw.
                var targets = relationTargets(zip, book);
                foreach (var sheet in kids(kids(load(zip, book).Root, "sheets").First(), "sheet")) {
                    var excelSheet = new ExcelSheet((string)sheet.Attribute("name"));
                    result.Add(excelSheet);
                    // The id attribute is matched by local name, because its namespace differs
                    // between transitional and strict files.
                    var id = sheet.Attributes().FirstOrDefault(q => q.Name.LocalName == "id");
                    string part;
                    // A sheet whose part cannot be found stays in the result as an empty sheet, so
                    // workbook order is kept.
                    if (id == null || !targets.TryGetValue(id.Value, out part) || zip.GetEntry(part) == null) continue;
                    foreach (var row in load(zip, part).Root.Descendants().Where(q => q.Name.LocalName == "row")) {
                        // r is 1-based. A row without r goes after the last row read.
                        var r = (int?)row.Attribute("r");
                        int rowIndex = r != null ? r.Value - 1 : excelSheet.rows.Count;
                        while (excelSheet.rows.Count <= rowIndex) excelSheet.rows.Add(new List<string>());
                        var cells = excelSheet.rows[rowIndex];
                        foreach (var cell in kids(row, "c")) {
                            var reference = (string)cell.Attribute("r");
                            // A cell without a reference is appended after the last cell.
                            int column = reference != null ? columnIndex(reference) : cells.Count;
                            while (cells.Count <= column) cells.Add("");
                            cells[column] = cellText(cell, shared);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes each sheet under its name, every cell as an inline string.
        /// </summary>
        public static void write(string path, List<ExcelSheet> sheets) {
            XNamespace types = "http://schemas.openxmlformats.org/package/2006/content-types";
            const string ml = "application/vnd.openxmlformats-officedocument.spreadsheetml.";
            // FileMode.Create overwrites an existing file.
            using (var zip = new ZipArchive(new FileStream(path, FileMode.Create), ZipArchiveMode.Create)) {
                var contentTypes = new XElement(types + "Types",
                    new XElement(types + "Default", new XAttribute("Extension", "rels"), new XAttribute("ContentType", "application/vnd.openxmlformats-package.relationships+xml")),
                    new XElement(types + "Default", new XAttribute("Extension", "xml"), new XAttribute("ContentType", "application/xml")),
                    new XElement(types + "Override", new XAttribute("PartName", "/xl/workbook.xml"), new XAttribute("ContentType", ml + "sheet.main+xml")));
                var bookSheets = new XElement(main + "sheets");
                var bookRelations = new XElement(pkg + "Relationships");
                // The 1-based i ties together sheetN.xml, sheetId and rIdN.
                for (int i = 1; i <= sheets.Count; i++) {
                    var sheet = sheets[i - 1];
                    contentTypes.Add(new XElement(types + "Override", new XAttribute("PartName", "/xl/worksheets/sheet" + i + ".xml"), new XAttribute("ContentType", ml + "worksheet+xml")));
                    // An empty or null name becomes "Sheet" plus the position, such as "Sheet2".
                    bookSheets.Add(new XElement(main + "sheet", new XAttribute("name", string.IsNullOrEmpty(sheet.name) ? "Sheet" + i : sheet.name), new XAttribute("sheetId", i), new XAttribute(rel + "id", "rId" + i)));
                    bookRelations.Add(relation("rId" + i, "worksheet", "worksheets/sheet" + i + ".xml"));
                    save(zip, "xl/worksheets/sheet" + i + ".xml", new XElement(main + "worksheet", new XElement(main + "sheetData",
                        sheet.rows.Select((row, r) => new XElement(main + "row", new XAttribute("r", r + 1),
                            row.Select((value, c) => new XElement(main + "c", new XAttribute("r", columnName(c) + (r + 1)), new XAttribute("t", "inlineStr"),
                                new XElement(main + "is", new XElement(main + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), value ?? "")))))))));
                }
                save(zip, "[Content_Types].xml", contentTypes);
                save(zip, "_rels/.rels", new XElement(pkg + "Relationships", relation("rId1", "officeDocument", "xl/workbook.xml")));
                // The r prefix is declared on the root for the sheets' r:id attributes.
                save(zip, "xl/workbook.xml", new XElement(main + "workbook", new XAttribute(XNamespace.Xmlns + "r", rel), bookSheets));
                save(zip, "xl/_rels/workbook.xml.rels", bookRelations);
            }
        }

        private static XElement relation(string id, string type, string target) {
            return new XElement(pkg + "Relationship", new XAttribute("Id", id), new XAttribute("Type", rel.NamespaceName + "/" + type), new XAttribute("Target", target));
        }

        private static void save(ZipArchive zip, string name, XElement root) {
            using (var entry = zip.CreateEntry(name).Open()) new XDocument(new XDeclaration("1.0", "UTF-8", "yes"), root).Save(entry, SaveOptions.DisableFormatting);
        }

        private static XDocument load(ZipArchive zip, string name) {
            using (var entry = zip.GetEntry(name).Open()) return XDocument.Load(entry);
        }

        // Relationship type => target part of the given part ("" for the package).
        private static List<KeyValuePair<string, string>> relations(ZipArchive zip, string part) {
            return relationElements(zip, part).Select(q => new KeyValuePair<string, string>((string)q.Attribute("Type"), resolve(part, (string)q.Attribute("Target")))).ToList();
        }

        private static Dictionary<string, string> relationTargets(ZipArchive zip, string part) {
            return relationElements(zip, part).ToDictionary(q => (string)q.Attribute("Id"), q => resolve(part, (string)q.Attribute("Target")));
        }

        private static IEnumerable<XElement> relationElements(ZipArchive zip, string part) {
            int slash = part.LastIndexOf('/');
            // "xl/workbook.xml" maps to "xl/_rels/workbook.xml.rels", and "" maps to
            // "_rels/.rels".
            string name = (slash < 0 ? "" : part.Substring(0, slash + 1)) + "_rels/" + part.Substring(slash + 1) + ".rels";
            return zip.GetEntry(name) == null ? Enumerable.Empty<XElement>() : kids(load(zip, name).Root, "Relationship");
        }

        // A target is relative to its part's folder unless it starts with "/".
        private static string resolve(string part, string target) {
            if (target.StartsWith("/")) return target.Substring(1);
            // The part's file name is dropped. For example, "xl/workbook.xml" with target
            // "worksheets/sheet1.xml" gives "xl/worksheets/sheet1.xml".
            var segments = part.Split('/').Reverse().Skip(1).Reverse().ToList();
            foreach (var segment in target.Split('/')) {
                // A ".." above the root is ignored instead of failing.
                if (segment == "..") { if (segments.Count > 0) segments.RemoveAt(segments.Count - 1); } else segments.Add(segment);
            }
            return string.Join("/", segments);
        }

        // Elements by local name, so both transitional and strict files are read.
        private static IEnumerable<XElement> kids(XElement parent, string name) {
            return parent.Elements().Where(q => q.Name.LocalName == name);
        }

        private static string cellText(XElement cell, List<string> shared) {
            string type = (string)cell.Attribute("t");
            if (type == "inlineStr") return kids(cell, "is").Select(itemText).FirstOrDefault() ?? "";
            string value = kids(cell, "v").Select(q => q.Value).FirstOrDefault() ?? "";
            if (type == "s") {
                int index;
                // A bad or out-of-range shared index gives an empty string.
                return int.TryParse(value, out index) && index >= 0 && index < shared.Count ? shared[index] : "";
            }
            // Other cell types return the stored text, so a date cell gives its serial number and
            // a boolean cell gives "1" or "0".
            return value;
        }

        // Plain text, or the runs of rich text; phonetic hints are left out.
        private static string itemText(XElement item) {
            return string.Concat(kids(item, "t").Concat(kids(item, "r").SelectMany(q => kids(q, "t"))).Select(q => q.Value));
        }

        // "A1" gives 0, "AB12" gives 27.
        private static int columnIndex(string reference) {
            int index = 0;
            // Letters are read up to the first digit, in base 26 with A as 1.
            foreach (char ch in reference.TakeWhile(char.IsLetter)) index = index * 26 + (char.ToUpperInvariant(ch) - 'A' + 1);
            return index - 1;
        }

        private static string columnName(int index) {
            string name = "";
            // The index is made 1-based first. Index 27 becomes 28: 27 % 26 gives "B", then 27 /
            // 26 is 1, which gives "A", so the name is "AB".
            for (index++; index > 0; index = (index - 1) / 26) name = (char)('A' + (index - 1) % 26) + name;
            return name;
        }
    }
}
