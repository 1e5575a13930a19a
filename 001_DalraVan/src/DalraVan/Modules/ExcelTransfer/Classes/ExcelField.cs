using DalraVan.Modules.Core.Database;
using DalraVan.Modules.ExcelTransfer.Classes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalraVan.Modules.ExcelTransfer.Classes
{
    /// <summary>
    /// Describes one spreadsheet column: its header, the model property behind it, and how its
    /// value is formatted.
    /// </summary>
    public class ExcelField
    {
        /// <summary>Unique key used in mapping (usually the model property name).</summary>
        public string key { get; set; }
        /// <summary>Header label written to the Excel file.</summary>
        public string label { get; set; }
        /// <summary>Model property to read/write.</summary>
        public string property { get; set; }
        /// <summary>Kind of value, used to transform it to/from text.</summary>
        public ExcelFieldKind kind { get; set; } = ExcelFieldKind.Text;
        /// <summary>Enum group name for Enum kind.</summary>
        public string enumGroup { get; set; }
        /// <summary>Owner property name for Owner kind.</summary>
        public string ownerField { get; set; }
        /// <summary>Zone level for Zone kind.</summary>
        public int zoneLevel { get; set; }
        public string group { get; set; }

        public string propertyName
        {
            // When no separate property is set, the key doubles as the property name.
            get { return string.IsNullOrEmpty(property) ? key : property; }
        }
        public string title
        {
            get { return label; }
        }
    }

    public class ExcelFieldOption
    {
        public string key { get; set; }
        public string title { get; set; }

        /// <summary>
        /// The first option has an empty key and means the column is not imported; the other
        /// options keep the order of the given fields.
        /// </summary>
        public static List<ExcelFieldOption> build(List<ExcelField> fields)
        {
            var res = new List<ExcelFieldOption>();
            res.Add(new ExcelFieldOption() { key = "", title = "— وارد نشود —" });
            foreach (var field in fields)
            {
                res.Add(new ExcelFieldOption() { key = field.key, title = field.title });
            }
            return res;
        }
    }
    public static class ExcelTarget
    {
        public const string estate = "estate";
        public const string customer = "customer";

        /// <summary>
        /// Any value other than the customer constant is labelled as estates.
        /// </summary>
        public static string label(string target)
        {
            return target == customer ? "درخواست های مشتریان" : "فایلینگ (ملک ها)";
        }

        /// <summary>
        /// Estate is listed first, then customer.
        /// </summary>
        public static List<KeyValuePair<string, string>> items()
        {
            var res = new List<KeyValuePair<string, string>>();
            res.Add(new KeyValuePair<string, string>(estate, label(estate)));
            res.Add(new KeyValuePair<string, string>(customer, label(customer)));
            return res;
        }
    }
}
