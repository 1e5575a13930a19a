/*
 * Normalizes Iranian mobile numbers to 09 followed by nine digits, picks the first usable number
 * among contact fields, cleans recipient lists and counts SMS parts. first, clean and every
 * recipient source depend on normalize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace DalraVan.Modules.Notification.Classes
{
    ///<summary>نرمال\u200Cسازی و بررسی شماره موبایل ایران به فرمت ۰۹۱۲۳۴۵۶۷۸۹</summary>
    public static class MobileHelper
    {
        /// <summary>
        /// An optional +98, 0098, 98 or 0 prefix is followed by a 10-digit number starting with 9,
        /// which is captured as group 1.
        /// </summary>
        private static readonly Regex mobileRegex = new Regex(@"(?:\+98|0098|98|0)?(9\d{9})");

        ///<summary>تبدیل اعداد فارسی و جداکننده\u200Cهای اضافه و +98 یا 98 به 09xxxxxxxxx؛ اگر معتبر نبود null</summary>
        public static string normalize(string input)
        {
            if (string.IsNullOrWhiteSpace(input)) return null;

            var sb = new StringBuilder();
            foreach (char c in input)
            {
                // Persian and Arabic-Indic digits become ASCII, digits and plus signs are kept,
                // and any other character becomes a space.
                if (c >= '۰' && c <= '۹') sb.Append((char)('0' + (c - '۰')));
                else if (c >= '٠' && c <= '٩') sb.Append((char)('0' + (c - '٠')));
                else if (char.IsDigit(c) || c == '+') sb.Append(c);
                else sb.Append(' ');
            }

            // Each space-separated run is tried on its own, so the ten digits after the prefix
            // must be contiguous; for example, +989121234567 yields 09121234567.
            foreach (string token in sb.ToString().Split(' '))
            {
                var m = mobileRegex.Match(token);
                // The first match must reach the end of the token.
                if (m.Success && m.Index + m.Length == token.Length)
                {
                    return "0" + m.Groups[1].Value;
                }
            }

            return null;
        }

        ///<summary>اولین شماره معتبر از لیست مقادیر</summary>
        public static string first(params string[] values)
        {
            foreach (var v in values)
            {
                var n = normalize(v);
                if (n != null) return n;
            }
            return null;
        }

        ///<summary>تمیزکاری لیست گیرندگان: نرمال\u200Cسازی، حذف نامعتبر، حذف تکراری، حذف بلک لیست</summary>
        public static CleanResult clean(IEnumerable<Recipient> items, HashSet<string> blacklist = null)
        {
            var r = new CleanResult();
            var seen = new HashSet<string>();
            foreach (var it in items)
            {
                string m = normalize(it.Mobile);
                // The checks run in this order, so each item is counted in only one bucket;
                // blacklist entries must already be in normalized form, and only the first
                // occurrence of a number is kept.
                if (m == null) { r.Invalid++; continue; }
                if (blacklist != null && blacklist.Contains(m)) { r.Blacklisted++; continue; }
                if (!seen.Add(m)) { r.Duplicate++; continue; }
                r.Items.Add(new Recipient(it.SourceKey, it.SourceId, it.Name, m) { IsChecked = it.IsChecked });
            }
            return r;
        }

        ///<summary>تعداد قسمت پیامک (۱۶۰ کاراکتر لاتین / ۷۰ فارسی هر قسمت)</summary>
        public static int smsParts(string text)
        {
            if (string.IsNullOrEmpty(text)) return 0;

            // Any character above 0x7F switches the whole text to the 70/67 limits.
            bool persian = text.Any(c => c > 0x7F);
            int single = persian ? 70 : 160;
            int part = persian ? 67 : 153;

            if (text.Length <= single) return 1;
            // Past one part each part holds fewer characters; for example, 200 Latin characters
            // gives (200 + 152) / 153 = 2 parts.
            return (text.Length + part - 1) / part;
        }

        public class CleanResult
        {
            public int Invalid;
            public int Duplicate;
            public int Blacklisted;
            public List<Recipient> Items = new List<Recipient>();
        }
    }
}
