/*
 * Maps stored combo codes to Persian labels for export, and label text back to codes for import.
 * The reverse mappings test for substrings in normalized text, in a fixed order, so loosely
 * written cells still resolve. Text that matches nothing gives "".
 */
using System;
using System.Linq;

namespace DalraVan.Modules.ExcelTransfer.Classes {
    /// <summary>
    /// convert codes of combo boxes to persian labels in import export files
    /// </summary>
    public static class ExcelTypeLabels {
        public static string directionLabel(string code) {
            switch (code) {
                case "sale": return "فروش";
                case "mortgage_rent": return "رهن و اجاره";
                case "presale": return "پیش فروش";
                case "compensation": return "معاوضه";
                default: return "";
            }
        }

        public static string directionCode(string label) {
            string text = ExcelValue.normalize(label);
            if (text.Length == 0) {
                return "";
            }
            // Order matters: the presale label contains the sale word, so presale must be tested
            // before sale, and compensation is tested before both. The buy word also maps to sale,
            // so request labels read back correctly.
            if (text.Contains("معاوضه")) {
                return "compensation";
            }
            if (text.Contains("پیش فروش") || text.Contains("پیشفروش")) {
                return "presale";
            }
            if (text.Contains("رهن") || text.Contains("اجاره")) {
                return "mortgage_rent";
            }
            if (text.Contains("فروش") || text.Contains("خرید")) {
                return "sale";
            }
            return "";
        }

        public static string requestLabel(string code) {
            switch (code) {
                case "sale": return "خرید";
                case "mortgage_rent": return "رهن و اجاره";
                case "presale": return "پیش فروش";
                default: return "";
            }
        }

        public static string requestCode(string label) {
            // Requests have no compensation type, so that code is turned into sale.
            string d = directionCode(label);
            return d == "compensation" ? "sale" : d;
        }

        public static string requestType2Label(string code) {
            switch (code) {
                case "residential": return "مسکونی";
                case "commercial-property": return "اداری و تجاری";
                case "temporary": return "کوتاه مدت";
                default: return "";
            }
        }

        public static string requestType2Code(string label) {
            string text = ExcelValue.normalize(label);
            if (text.Length == 0) {
                return "";
            }
            // The short-term word is tested first, so a label containing it wins even if it also
            // names an office, commercial or residential type.
            if (text.Contains("کوتاه")) {
                return "temporary";
            }
            if (text.Contains("تجاری") || text.Contains("اداری")) {
                return "commercial-property";
            }
            if (text.Contains("مسکونی")) {
                return "residential";
            }
            return "";
        }
    }
}
