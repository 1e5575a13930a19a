/*
 * Holds a sheet as rows of strings. Reads through row, cell and header never throw on bad indexes
 * and return empty values instead.
 */
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.ExcelTransfer.Classes {
    /// <summary>
    /// in memory sheet
    /// </summary>
    public class ExcelSheet {
        public string name { get; set; }
        public List<List<string>> rows { get; set; } = new List<List<string>>();

        public ExcelSheet() {
        }

        public ExcelSheet(string name) {
            this.name = name;
        }

        public void addRow(IEnumerable<string> values) {
            rows.Add(values.ToList());
        }

        /// <summary>
        /// An out-of-range index returns a new list that is not stored, so anything added to it is
        /// lost.
        /// </summary>
        public List<string> row(int index) {
            if (index < 0 || index >= rows.Count) {
                return new List<string>();
            }
            return rows[index];
        }

        public string cell(int rowIndex, int columnIndex) {
            var r = row(rowIndex);
            if (columnIndex < 0 || columnIndex >= r.Count) {
                return "";
            }
            // A null cell reads as "".
            return r[columnIndex] ?? "";
        }

        /// <summary>
        /// headerRow is 1-based; the default 1 reads rows[0].
        /// </summary>
        public List<string> header(int headerRow = 1) {
            return row(headerRow - 1);
        }

        public bool isEmptyRow(int index) {
            // An out-of-range row counts as empty, since All over an empty list is true.
            return row(index).All(q => string.IsNullOrWhiteSpace(q));
        }
    }
}
