/*
 * A year/month/day value with conversions to and from DateTime, plus a Dapper type handler. The
 * handler writes it to database parameters as a DateTime at midnight and reads DateTime columns
 * back into it, dropping the time part.
 */
using System;
using System.Data;
using System.Text.Json.Serialization;

namespace DalraVan.Modules.Core.Classes
{
    /// <summary>
    /// The fields are not checked here; an invalid combination such as month 13 only throws
    /// ArgumentOutOfRangeException when it is turned into a DateTime.
    /// </summary>
    public class DateOnlyC
    {
        public int year;
        public int month;
        public int day;

        public DateOnlyC(int year, int month, int day)
        {
            this.year = year;
            this.month = month;
            this.day = day;
        }


        public string ToString(string format = "")
        {
            // An empty format falls back to the shared format from Carbon.GetLogDateFormat.
            if (format == "")  format = Carbon.GetLogDateFormat();

            var date = new DateTime(year, month, day);
            return date.ToString(format);
        }

        public DateTime ToDateTime()
        {
            return new DateTime(year, month, day);
        }

        public static DateOnlyC FromDateTime(DateTime dateTime)
        {
            return new DateOnlyC(dateTime.Year, dateTime.Month, dateTime.Day);
        }

    }


    /// <summary>
    /// Must be registered with Dapper's SqlMapper before queries map DateOnlyC columns or
    /// parameters.
    /// </summary>
    public class DateOnlyCTypeHandler : Dapper.SqlMapper.TypeHandler<DateOnlyC>
    {
        public override void SetValue(IDbDataParameter parameter, DateOnlyC value)
        {
            parameter.Value = value.ToDateTime();
        }

        public override DateOnlyC Parse(object value)
        {
            // The direct cast expects the provider to return a DateTime; any other boxed type
            // throws InvalidCastException.
            var date = (DateTime)value;

            return DateOnlyC.FromDateTime(date);
        }
    }


}
