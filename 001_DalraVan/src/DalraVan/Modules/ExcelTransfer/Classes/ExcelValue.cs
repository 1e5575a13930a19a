/*
 * Converts Excel cell text into numbers, booleans and dates, and turns values back into text for
 * export. Each parser first runs the input through CoreHelper.convertToEnglishNumbers, then strips
 * or unifies characters before parsing. Failures give a neutral result (0, false, an empty string
 * or null) instead of an exception. toBool relies on normalize, so its word lists match whatever
 * the letter variants, diacritics or case. Dates are written as Persian-calendar text and read as
 * either Persian or Gregorian, depending on the year.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Text;
using DalraVan.Modules.Core.Classes;

namespace DalraVan.Modules.ExcelTransfer.Classes
{
    public static class ExcelValue
    {
        /// <summary>
        /// Entries are compared with the output of normalize, so they must already be in normalized
        /// form (lower case, unified letters) or they can never match.
        /// </summary>
        static readonly string[] trueWords =
            { "1", "بله", "دارد", "دارای", "آری", "اره", "هست", "فعال", "true", "yes", "y", "✓", "√" };

        static readonly string[] falseWords =
            { "0", "خیر", "ندارد", "نه", "نیست", "غیرفعال", "false", "no", "n", "-" };

        // نرمال‌سازی رشته: ارقام انگلیسی، یکسان‌سازی ی/ک/ه/ا/و، حذف کشیده و فاصله‌های اضافی
        public static string normalize(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "";

            string s = CoreHelper.convertToEnglishNumbers(value);

            s = s.Replace('ي', 'ی').Replace('ك', 'ک').Replace('ۀ', 'ه').Replace('ة', 'ه')
                 .Replace('أ', 'ا').Replace('إ', 'ا').Replace('آ', 'ا').Replace('ؤ', 'و');

            // حذف ZWNJ / LRM / RLM / کشیده / تشدید و اعراب
            var sb = new StringBuilder();
            bool lastSpace = false;
            foreach (char ch in s)
            {
                // The range from fathatan to sukun covers the Arabic vowel marks, including
                // tashdid.
                if (ch == '\u200C' || ch == '\u200E' || ch == '\u200F' || ch == 'ـ' ||
                    (ch >= 'ً' && ch <= 'ْ'))
                    continue;

                // Runs of whitespace collapse to one space because lastSpace remembers whether the
                // last kept character was a space, so "a \t b" becomes "a b".
                if (char.IsWhiteSpace(ch))
                {
                    if (!lastSpace) sb.Append(' ');
                    lastSpace = true;
                }
                else
                {
                    lastSpace = false;
                    sb.Append(ch);
                }
            }
            return sb.ToString().Trim().ToLower();
        }

        // ---------- عدد ----------
        public static double toDouble(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return 0;

            string s = CoreHelper.convertToEnglishNumbers(value)
                                 .Replace("٫", ".")
                                 .Replace("،", "")
                                 .Replace(",", "");

            var sb = new StringBuilder();
            foreach (char ch in s)
            {
                // Keeps the first run of digits and dots and allows a minus only as the first kept
                // character, so "1,250 ریال" gives 1250 and "12-5" stops at the dash and gives 12;
                // leading text is skipped.
                if (char.IsDigit(ch) || ch == '.' || (ch == '-' && sb.Length == 0))
                    sb.Append(ch);
                else if (sb.Length > 0)
                    break;
            }

            // Input with two dots, such as "1.2.3", fails TryParse and returns 0.
            if (double.TryParse(sb.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                return d;

            return 0;
        }

        public static int toInt(string value)
        {
            double d = toDouble(value);
            // Out-of-range values are clamped before the cast, and the cast truncates toward zero,
            // so "7.9" gives 7 and "-7.9" gives -7.
            if (d > int.MaxValue) return int.MaxValue;
            if (d < int.MinValue) return int.MinValue;
            return (int)d;
        }

        public static string fromDouble(double value)
        {
            if (value == 0) return "";
            // Values within 1e-7 of a whole number print without decimals; other values keep at
            // most four decimals, so 2.50001 becomes "2.5".
            if (Math.Abs(value - Math.Round(value)) < 0.0000001)
                return ((long)Math.Round(value)).ToString(CultureInfo.InvariantCulture);
            return value.ToString("0.####", CultureInfo.InvariantCulture);
        }

        // ---------- بولین ----------
        public static bool toBool(string value)
        {
            var n = normalize(value);
            if (n.Length == 0)
                return false;

            // Any non-empty text not in either list counts as true, so only the listed false words
            // and empty text give false.
            if (trueWords.Any(q => q == n)) return true;
            if (falseWords.Any(q => q == n)) return false;

            // اگر متن دیگری بود، هر متن غیرخالی فعال در نظر گرفته می‌شود
            return true;
        }

        public static string fromBool(bool value)
        {
            return value ? "بله" : "خیر";
        }

        // ---------- تاریخ ----------
        public static string toPersianDate(DateTime? date)
        {
            // A year of 1 or less, as in DateTime.MinValue, is treated as no date.
            if (!date.HasValue || date.Value.Year <= 1)
                return "";

            try
            {
                var pc = new PersianCalendar();
                var dt = date.Value;
                return pc.GetYear(dt).ToString("0000") + "/" +
                       pc.GetMonth(dt).ToString("00") + "/" +
                       pc.GetDayOfMonth(dt).ToString("00");
            }
            catch
            {
                return "";
            }
        }

        // مقدار متنی (شمسی یا میلادی) را به تاریخ تبدیل می‌کند؛ در صورت ناتوانی null
        public static DateTime? toDate(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            var s = CoreHelper.convertToEnglishNumbers(value).Trim();
            var parts = s.Split(' ');
            // Only the text before the first space is used, so a trailing time is ignored; '-' and
            // '.' are accepted as separators.
            var datePart = parts[0].Replace('-', '/').Replace('.', '/');
            var segs = datePart.Split('/');
            if (segs.Length < 3)
                return null;

            if (!int.TryParse(segs[0], out int y) ||
                !int.TryParse(segs[1], out int m) ||
                !int.TryParse(segs[2], out int d))
                return null;

            // A day up to 31 passes here for every month; an impossible day such as 30 in month 2
            // throws later, and the catch returns null.
            if (m < 1 || m > 12 || d < 1 || d > 31)
                return null;

            try
            {
                // A year above 1500 is read as Gregorian, 1200 to 1500 as Persian, and anything
                // lower is rejected.
                if (y > 1500)
                    return new DateTime(y, m, d);

                if (y < 1200)
                    return null;

                var pc = new PersianCalendar();
                return pc.ToDateTime(y, m, d, 0, 0, 0, 0);
            }
            catch
            {
                return null;
            }
        }
    }
}
