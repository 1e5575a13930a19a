/*
 * Holds one row of a teammate ledger with its type, teammate, amount and date. It adds read-only
 * display strings: a type label, a grouped amount and Persian-calendar dates.
 */
using System;
using DalraVan.Modules.Core;

namespace Modules.Teammate.Model
{
    public class TeammateTransactionRow
    {
        public int id { set; get; }
        public string type { set; get; }
        public int teammate_id { set; get; }
        public string teammate_name { set; get; }
        public string title { set; get; }
        public double? percent { set; get; }
        public double amount { set; get; }
        public DateTime date { set; get; }
        public string description { set; get; }
        public object source { set; get; }

        /// <summary>
        /// Only "in" gets the first label. Any other type, including null, is shown as the second.
        /// </summary>
        public string type_title => type == "in" ? "کارکرد" : "پرداختی";
        /// <summary>
        /// N0 rounds to whole numbers with the current culture's group separators, so 1234567.8
        /// becomes "1,234,568" under an English culture.
        /// </summary>
        public string amount_format => amount.ToString("N0");
        public string date_format => Carbon.convertToPersionFormat(date, "yyyy-MM-dd");
        /// <summary>
        /// Drops the day, so every date in the same Persian month yields the same string.
        /// </summary>
        public string PersianYearMonth => Carbon.convertToPersionFormat(date, "yyyy-MM");
    }
}
