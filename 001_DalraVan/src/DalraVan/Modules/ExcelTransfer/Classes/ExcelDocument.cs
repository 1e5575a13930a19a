using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DalraVan.Modules.ExcelTransfer.Classes {
    /// <summary>
    /// Reads and writes .xlsx files as ExcelSheet lists (text cells only).
    /// </summary>
    public static class ExcelDocument {
        /// <summary>
        /// Every sheet in workbook order; each row and cell sits at the index its reference gives
        /// (row 1 and column A are index 0), gaps filled with empty values.
        /// </summary>
        public static List<ExcelSheet> read(string path) {
            var result = new List<ExcelSheet>();
            // Shared read, so a file still open in Excel can be read.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var document = SpreadsheetDocument.Open(stream, false)) {
                var workbook = document.WorkbookPart;
                var shared = workbook.SharedStringTablePart?.SharedStringTable?.Elements<SharedStringItem>().Select(itemText).ToList() ?? new List<string>();
                foreach (var sheet in workbook.Workbook.Sheets.Elements<Sheet>()) {
                    var excelSheet = new ExcelSheet(sheet.Name?.Value);
                    var part = workbook.GetPartById(sheet.Id.Value) as WorksheetPart;
                    result.Add(excelSheet);
                    if (part == null) continue;
                    foreach (var row in part.Worksheet.Descendants<Row>()) {
                        int rowIndex = row.RowIndex != null ? (int)row.RowIndex.Value - 1 : excelSheet.rows.Count;
                        while (excelSheet.rows.Count <= rowIndex) excelSheet.rows.Add(new List<string>());
                        var cells = excelSheet.rows[rowIndex];
                        foreach (var cell in row.Elements<Cell>()) {
                            int column = cell.CellReference != null ? columnIndex(cell.CellReference.Value) : cells.Count;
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
            using (var document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook)) {
                var workbook = document.AddWorkbookPart();
                workbook.Workbook = new Workbook(new Sheets());
                uint id = 1;
                foreach (var sheet in sheets) {
                    var part = workbook.AddNewPart<WorksheetPart>();
                    var data = new SheetData();
                    for (int r = 0; r < sheet.rows.Count; r++) {
                        var row = new Row { RowIndex = (uint)(r + 1) };
                        for (int c = 0; c < sheet.rows[r].Count; c++) {
                            row.Append(new Cell {
                                CellReference = columnName(c) + (r + 1),
                                DataType = CellValues.InlineString,
                                InlineString = new InlineString(new Text(sheet.rows[r][c] ?? "") { Space = SpaceProcessingModeValues.Preserve })
                            });
                        }
                        data.Append(row);
                    }
                    part.Worksheet = new Worksheet(data);
                    workbook.Workbook.Sheets.Append(new Sheet { Id = workbook.GetIdOfPart(part), SheetId = id, Name = string.IsNullOrEmpty(sheet.name) ? "Sheet" + id : sheet.name });
                    id++;
                }
                workbook.Workbook.Save();
            }
        }

        private static string cellText(Cell cell, List<string> shared) {
            var type = cell.DataType?.Value;
            if (type == CellValues.InlineString) return cell.InlineString == null ? "" : itemText(cell.InlineString);
            string value = cell.CellValue?.Text ?? "";
            if (type == CellValues.SharedString) {
                int index;
                return int.TryParse(value, out index) && index >= 0 && index < shared.Count ? shared[index] : "";
            }
            return value;
        }

        // Plain text, or the runs of rich text; phonetic hints are left out.
        private static string itemText(OpenXmlElement item) {
            var text = item.GetFirstChild<Text>();
            return text != null ? text.Text : string.Concat(item.Elements<Run>().Select(q => q.Text?.Text));
        }

        // "A1" gives 0, "AB12" gives 27.
        private static int columnIndex(string reference) {
            int index = 0;
            foreach (char ch in reference.TakeWhile(char.IsLetter)) index = index * 26 + (char.ToUpperInvariant(ch) - 'A' + 1);
            return index - 1;
        }

        private static string columnName(int index) {
            string name = "";
            for (index++; index > 0; index = (index - 1) / 26) name = (char)('A' + (index - 1) % 26) + name;
            return name;
        }
    }
}
