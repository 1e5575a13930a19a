// Stand-in for the unserved MD.PersianDateTime library: only the members DalraVan calls.
// The calendar work is done by System.Globalization.PersianCalendar.
using System;
using System.Globalization;
using System.Text;

namespace MD.PersianDateTime
{
    /// <summary>Days of the Persian week, numbered from Saturday, the week's first day.</summary>
    public enum PersianDayOfWeek
    {
        Saturday = 0, Sunday = 1, Monday = 2, Tuesday = 3, Wednesday = 4, Thursday = 5, Friday = 6
    }

    /// <summary>A moment (date and time of day) read in the Persian (Solar Hijri) calendar.</summary>
    public class PersianDateTime
    {
        static readonly PersianCalendar calendar = new PersianCalendar();

        static readonly string[] monthNames =
        {
            "فروردین", "اردیبهشت", "خرداد", "تیر", "مرداد", "شهریور",
            "مهر", "آبان", "آذر", "دی", "بهمن", "اسفند"
        };

        readonly DateTime dateTime;

        public PersianDateTime(DateTime dateTime)
        {
            this.dateTime = dateTime;
        }

        /// <summary>Midnight of the given Persian date.</summary>
        public PersianDateTime(int year, int month, int day)
            : this(calendar.ToDateTime(year, month, day, 0, 0, 0, 0))
        {
        }

        public int Year => calendar.GetYear(dateTime);

        public int Month => calendar.GetMonth(dateTime);

        public int Day => calendar.GetDayOfMonth(dateTime);

        /// <summary>Number of days in this Persian month (29 to 31).</summary>
        public int GetMonthDays => calendar.GetDaysInMonth(Year, Month);

        public string MonthName => monthNames[Month - 1];

        public PersianDayOfWeek PersianDayOfWeek => (PersianDayOfWeek)(((int)dateTime.DayOfWeek + 1) % 7);

        public PersianDateTime AddDays(int days) => new PersianDateTime(dateTime.AddDays(days));

        /// <summary>Moves by Persian months; a day past the end of the target month becomes its last day.</summary>
        public PersianDateTime AddMonths(int months) => new PersianDateTime(calendar.AddMonths(dateTime, months));

        public PersianDateTime AddYears(int years) => new PersianDateTime(calendar.AddYears(dateTime, years));

        public PersianDateTime AddSeconds(int seconds) => new PersianDateTime(dateTime.AddSeconds(seconds));

        public DateTime ToDateTime() => dateTime;

        public static explicit operator DateTime(PersianDateTime persianDateTime) => persianDateTime.dateTime;

        public string ToString(string format) => ToString(format, null);

        /// <summary>
        /// Formats with the Persian year, month and day and the time of day. Tokens: yyyy, MM, dd,
        /// HH, mm, ss (two digits, four for the year); any other character is copied as is. Digits
        /// are always Latin, so the provider is not consulted.
        /// </summary>
        public string ToString(string format, IFormatProvider provider)
        {
            var text = new StringBuilder();
            for (int i = 0; i < format.Length;)
            {
                if (string.CompareOrdinal(format, i, "yyyy", 0, 4) == 0)
                {
                    text.Append(Year.ToString("0000", CultureInfo.InvariantCulture));
                    i += 4;
                    continue;
                }
                int? value = format.Length - i < 2 || format[i + 1] != format[i] ? null : format[i] switch
                {
                    'M' => Month, 'd' => Day, 'H' => dateTime.Hour, 'm' => dateTime.Minute, 's' => dateTime.Second, _ => null
                };
                if (value == null)
                {
                    text.Append(format[i++]);
                    continue;
                }
                text.Append(value.Value.ToString("00", CultureInfo.InvariantCulture));
                i += 2;
            }
            return text.ToString();
        }
    }
}

namespace MD.PersianDateTime.Standard
{
    // DalraVan imports this namespace (EstateSearchModel.cs) and uses nothing from it; this class only makes it exist.
    internal static class StandardNamespace
    {
    }
}
