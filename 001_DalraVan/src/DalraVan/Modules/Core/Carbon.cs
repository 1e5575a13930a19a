/*
 * Date and time helpers that set an en-US Gregorian culture with ISO-style patterns on the calling
 * thread, produce "now" values cut to whole seconds, parse strings by trying a fixed list of exact
 * formats, and convert between Gregorian DateTime values and Persian dates through PersianCalendar
 * and MD.PersianDateTime. Now and both Parse overloads call setDateEn first, so any thread that
 * uses them ends up with the custom culture, which GetShortDateFormat and GetLogDateFormat then
 * read back. Most string results pass en-US explicitly, so their digits and calendar do not depend
 * on the machine culture. Empty or unmatched parses come back as DateTime.MinValue instead of
 * throwing.
 */
using System;
using System.Globalization;
namespace DalraVan.Modules.Core
{
    public static  class Carbon
    {


        public static CultureInfo defaultCultureInfo;

        /// <summary>
        /// Builds a new culture on every call and installs it as both CurrentCulture and
        /// CurrentUICulture of the calling thread only. Other threads keep their own culture until
        /// they call this, directly or through Now or Parse.
        /// </summary>
        public static void setDateEn()
        {
            CultureInfo customCulture = new CultureInfo("en-US");

            customCulture.DateTimeFormat.Calendar = new GregorianCalendar();

            // The clone is taken here, before the patterns below are changed, so
            // defaultCultureInfo keeps en-US's own patterns. Only the first call ever sets it.
            if (defaultCultureInfo == null)
            {
                defaultCultureInfo = (CultureInfo)customCulture.Clone();
            }

            // After these assignments, culture-dependent formatting on this thread writes short
            // dates as yyyy-MM-dd with a 24-hour clock, and the long date pattern includes the
            // time.
            customCulture.DateTimeFormat.ShortTimePattern = "HH:mm";
            customCulture.DateTimeFormat.LongTimePattern = "HH:mm:ss";
            customCulture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
            customCulture.DateTimeFormat.LongDatePattern = "yyyy-MM-dd HH:mm:ss";
            customCulture.DateTimeFormat.FullDateTimePattern = "yyyy-MM-dd HH:mm:ss";

            System.Threading.Thread.CurrentThread.CurrentCulture = customCulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = customCulture;
        }





        /// <summary>
        /// Gives local time with milliseconds dropped and Kind set to Unspecified, because the
        /// value goes through Parse(DateTime).
        /// </summary>
        public static DateTime Now()
        {
            setDateEn();

            return Carbon.Parse(DateTime.Now);
        }

        public static MD.PersianDateTime.PersianDateTime NowPersion()
        {
            var now = Now();

            // Returned as the PersianDateTime itself: a cast back to DateTime would give the
            // Gregorian now again.
            return convertToPersion(now);
        }


        /// <summary>
        /// Unlike Now, this reads DateTime.Now without truncation and formats it with an explicit
        /// en-US culture, so the thread culture does not matter. A format containing fff would
        /// still show milliseconds.
        /// </summary>
        public static string NowStr(String format = "yyyy-MM-dd HH:mm:ss")
        {
            CultureInfo customCulture = new CultureInfo("en-US");
            return DateTime.Now.ToString(format, customCulture);

        }

        public static string NowStrDate(String format = "yyyy-MM-dd")
        {
            return NowStr(format);
        }

        public static string NowStrTime(String format = "HH:mm:ss")
        {
            return NowStr(format);

        }


        /// <summary>
        /// Formats the current moment as a Persian-calendar date through convertToPersionOnlyDate.
        /// </summary>
        public static string NowPersionStrDate(String format = "yyyy-MM-dd")
        {

            return convertToPersionOnlyDate(Now(), format);
        }




        /// <summary>
        /// Uses the thread's current culture, so the output depends on whether setDateEn has
        /// already run on this thread.
        /// </summary>
        public static string getDateTimeFormat(DateTime dateTime, String format = "yyyy-MM-dd HH:mm:ss")
        {

            return dateTime.ToString(format);

        }

      

        /// <summary>
        /// Reads whatever culture the calling thread has. After setDateEn this is yyyy-MM-dd.
        /// </summary>
        public static string GetShortDateFormat()
        {
            // Get the current culture info for the thread
            CultureInfo currentCulture = CultureInfo.CurrentCulture;

            // Access the DateTimeFormat property to get the date/time format information
            DateTimeFormatInfo dateTimeFormatInfo = currentCulture.DateTimeFormat;

            // Retrieve the short date pattern (e.g., "MM/dd/yyyy" or "dd/MM/yyyy")
            return dateTimeFormatInfo.ShortDatePattern;
        }



        /// <summary>
        /// Returns DateTime.MinValue for null, empty or unmatched input instead of throwing, so
        /// callers must test for MinValue. Matching is exact and uses the invariant culture.
        /// </summary>
        public static DateTime Parse(String dateString)
        {
            setDateEn();

            if (dateString == "" || dateString == null)
            {
                return DateTime.MinValue;
            }


            // Everything from the last '.' onward is cut off, unless the string ends with the
            // two-character suffix tested here. Example: 2000-01-02 03:04:05.678 becomes
            // 2000-01-02 03:04:05, which then matches yyyy-MM-dd HH:mm:ss.
            var firstDot = dateString.LastIndexOf('.');
            if (firstDot != -1 && !dateString.EndsWith(".ظ"))
            {
                dateString = dateString.Substring(0, firstDot);
            }


            DateTime dateTime;

            // Define an array of possible date formats to try parsing
              string[] formats = {
                 "yyyy-MM-dd HH:mm:ss.fffffff",    // 24-hour format with fractional seconds
                 "yyyy-MM-dd HH:mm:ss.fff",       // 24-hour format with milliseconds
                 "yyyy-MM-dd HH:mm:ss",           // 24-hour format
                 "M/d/yyyy h:mm:ss tt",            // 12-hour format with standard separators (e.g., 4/30/2023 3:29:34 PM)
                "MM/dd/yyyy hh:mm:ss tt",        // 12-hour format with leading zeros and standard separators
                "yyyy/MM/dd HH:mm:ss",           // 24-hour format with standard separators
                 "M/d/yyyy HH:mm:ss",              // 24-hour format with standard separators
                "yyyy-MM-dd h:mm:ss tt",         // 12-hour format with standard separators, ISO 8601 date format
                "dd/MM/yyyy HH:mm:ss tt",        // European date format
                "yyyy/M/d HH:mm:ss",              // 24-hour format, no leading zeros
                "yyyy/M/d H:m:s",                // 24-hour format, no leading zeros
                "yyyy-MM-dd"                    // ISO 8601 date only (time set to midnight)
            };

            // Formats are tried in array order, so where two could match, the earlier one wins.
            foreach (string format in formats)
            {
                // Attempt to parse the input string using the current format
                if (DateTime.TryParseExact(dateString, format, CultureInfo.InvariantCulture,
                        DateTimeStyles.None, out dateTime))
                {
                    return dateTime;
                }
            }

            return DateTime.MinValue;
        }





        /// <summary>
        /// Rebuilds the value from its parts down to the second, so milliseconds and
        /// sub-millisecond ticks are lost and Kind becomes Unspecified. Example: 10:15:30.999
        /// becomes 10:15:30.
        /// </summary>
        public static DateTime Parse(DateTime date)
        {
            setDateEn();

            return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
        }

        public static string GetLogDateFormat()
        {
            // Get the current culture info for the thread
            CultureInfo currentCulture = CultureInfo.CurrentCulture;

            // Access the DateTimeFormat property to get the date/time format information
            DateTimeFormatInfo dateTimeFormatInfo = currentCulture.DateTimeFormat;

            // Retrieve the long date pattern
            return dateTimeFormatInfo.LongDatePattern;
        }

        /// <summary>
        /// An empty format means the thread's short date pattern, which is yyyy-MM-dd once
        /// setDateEn has run on this thread. NowStr then formats with en-US.
        /// </summary>
        public static string NowDate(string format = "")
        {

            if (format == "")
                format = GetShortDateFormat();


            return NowStr(format);

        }



        /// <summary>
        /// Behaves the same as NowDate.
        /// </summary>
        public static string NowDateDB(string format = "")
        {
        
            if (format == "")
                format = GetShortDateFormat();


            return NowStr(format);

        }



        /// <summary>
        /// A null date gives an empty string. An empty format falls back to the thread's long date
        /// pattern, which is yyyy-MM-dd HH:mm:ss after setDateEn.
        /// </summary>
        public static string convertObjectStr(DateTime? date, string format = "yyyy-MM-dd HH:mm:ss")
        {
            if (format == "")

                format = GetLogDateFormat();

            if (date == null)
            {
                return "";
            }

            CultureInfo customCulture = new CultureInfo("en-US");
            return date.Value.ToString(format, customCulture);
        }

        /// <summary>
        /// Extension on DateTime?. Null yields Now(); any other value is formatted and parsed back,
        /// which keeps only what the format shows. The default format truncates to seconds,
        /// yyyy-MM-dd gives midnight, and a format that none of Parse's patterns accepts gives
        /// DateTime.MinValue.
        /// </summary>
        public static DateTime convertObject(this DateTime? date, string format = "yyyy-MM-dd HH:mm:ss")
        {

     
            if (format == "")
                format = GetLogDateFormat();

            if (date == null)
            {
                return Carbon.Now();
            }

            CultureInfo customCulture = new CultureInfo("en-US");

            var c = date.Value.ToString(format, customCulture);
            return Carbon.Parse(c);
        }


        /// <summary>
        /// Reads the year, month, day and time fields of the DateTime as a Persian date and returns
        /// the matching Gregorian DateTime. Fields outside the Persian calendar's ranges make
        /// PersianCalendar.ToDateTime throw ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime convertToMiladi(DateTime date)
        {
                return new  PersianCalendar().ToDateTime(date.Year,date.Month,date.Day, date.Hour,date.Minute,date.Second,date.Millisecond);
        }


        /// <summary>
        /// With a single argument, convertToMiladi binds to the converting overload above rather
        /// than the formatting one below, because C# prefers the candidate that needs no default
        /// arguments. The result is then formatted with the thread culture.
        /// </summary>
        public static string convertToMiladiFormat(DateTime date, string format = "yyyy-MM-dd HH:mm:ss")
        {
            return convertToMiladi(date).ToString(format);
        }


        /// <summary>
        /// Gives the length of a Persian-calendar month: 31 days for months 1 to 6, 30 for months 7
        /// to 11, and 30 or 29 for month 12 according to PersianCalendar's leap rule. Month 7
        /// returns 30, while 0 or 13 throws.
        /// </summary>
        public static int GetMonthDays(int Year, int Month)
        {

            int days;

            switch (Month)

            {

                case 1:

                case 2:

                case 3:

                case 4:

                case 5:

                case 6:

                    days = 31;

                    break;

                case 7:

                case 8:

                case 9:

                case 10:

                case 11:

                    days = 30;

                    break;

                case 12:

                    if ((new System.Globalization.PersianCalendar().IsLeapYear(Year)))

                        days = 30;

                    else

                        days = 29;

                    break;

                default:

                    throw new Exception("Month number is wrong !!!");

            }

            return days;

        }

        /// <summary>
        /// This overload does no calendar conversion; it only formats the given value with en-US.
        /// Any call that passes a format argument lands here.
        /// </summary>
        public static string convertToMiladi(DateTime date, string format = "yyyy-MM-dd HH:mm:ss")
        {
            CultureInfo customCulture = new CultureInfo("en-US");
            return date.ToString(format, customCulture);
        }

        /// <summary>
        /// Holds the earliest date PersianCalendar supports, computed once when the class
        /// initialises.
        /// </summary>
        static readonly DateTime persianMinDate = new PersianCalendar().MinSupportedDateTime;

        public static MD.PersianDateTime.PersianDateTime convertToPersion(DateTime date)
        {

            // Earlier values, such as the DateTime.MinValue that Parse returns on failure, are
            // clamped to this minimum, so the Persian date is built from a date the Persian
            // calendar supports.
            if (date < persianMinDate)
            {
                date = persianMinDate;
            }
            return  new MD.PersianDateTime.PersianDateTime(date);
        }

        public static string convertToPersionFormat(DateTime date, string format = "yyyy-MM-dd HH:mm:ss")
        {
                MD.PersianDateTime.PersianDateTime persianDateTime = convertToPersion(date);

                return persianDateTime.ToString(format, null);
        }

        public static string convertToPersionOnlyDate(DateTime date, string format = "yyyy-MM-dd")
        {
            return convertToPersionFormat(date, format);

        }


        /// <summary>
        /// Counts whole days from start to end, truncated toward zero and negative when end is
        /// earlier. Example: 1 day 23 hours gives 1, and minus 36 hours gives -1.
        /// </summary>
        public static int diffDays(DateTime startDate, DateTime endDate)
        {

            TimeSpan diff = endDate - startDate;
            int days = diff.Days;

            return days;
        }

        /// <summary>
        /// Reads DateTime.Now directly, so unlike Now() it leaves the thread culture untouched. It
        /// returns day 1 of the current Persian year and month.
        /// </summary>
        public static MD.PersianDateTime.PersianDateTime persionFirstDayOfMonth()
        {

            var today = DateTime.Now;

            MD.PersianDateTime.PersianDateTime persion = Carbon.convertToPersion(today);


            return new MD.PersianDateTime.PersianDateTime(persion.Year, persion.Month, 1);
        }
    }
}
