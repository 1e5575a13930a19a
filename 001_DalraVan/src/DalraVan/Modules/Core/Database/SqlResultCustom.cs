/*
 * Renders a compiled SqlKata query as readable SQL text for logs. Each "?" in RawSql is replaced,
 * in order, with a literal for the matching entry of the flattened bindings. For example, "WHERE
 * id = ? AND note = ?" with bindings 5 and "it's" gives "WHERE id = 5 AND note = 'it''s'".
 */
using DalraVan.Modules.Core.Classes;
using SqlKata;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DalraVan.Modules.Core.Database
{
    public class SqlResultCustom : SqlResult
    {
        /// <summary>
        /// The match is by exact type, so byte, sbyte and uint are not listed and fall through to
        /// the quoted-string form.
        /// </summary>
        private static readonly Type[] NumberTypes = new[]
        	{
        		typeof(int),typeof(long),
        		typeof(decimal),
        		typeof(double),typeof(float),
        		typeof(short),
        		typeof(ushort),typeof(ulong)
        	};
        public override string ToString()
        {
            var deepParameters = Helper.Flatten(Bindings).ToList();
            return Helper.ReplaceAll(RawSql, "?", i =>
            {
                if (i >= deepParameters.Count)
                {
                    // The message reports the unflattened bindings count, which can differ from
                    // the number of values actually substituted.
                    throw new Exception($"Failed to retrieve a binding at index {i}, the total bindings count is {Bindings.Count}");
                }

                var binding = deepParameters[i];

                return ChangeToSqlValue(binding);
            });
        }

        private string ChangeToSqlValue(object value)
        {
            string shortDateFormat = Carbon.GetShortDateFormat();
            if (value == null)
            {
                return "NULL";
            }

            if (SqlKata.Helper.IsArray(value))
            {
                return SqlKata.Helper.JoinArray(",", value as IEnumerable);
            }

            if (NumberTypes.Contains(value.GetType()))
            {
                // Invariant culture keeps a dot as the decimal separator, so 1.5 is never written
                // as 1,5.
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            if (value is DateOnlyC)
            {
                var dateTime = (DateOnlyC)value;
                return "#" + dateTime.ToString(shortDateFormat) + "#";
            }

            if (value is DateTime)
            {
                var dateTime = (DateTime)value;
                // A value at midnight prints as a date only. Otherwise hours, minutes and seconds
                // are appended.
                if (dateTime.Date == dateTime)
                    return "#" + dateTime.ToString(shortDateFormat) + "#";
                return "#" + dateTime.ToString(shortDateFormat + " HH:mm:ss") + "#";
            }

            if (value is TimeSpan)
            {
                var span = (TimeSpan)value;
                // Only hours and minutes are printed, unpadded, so 9 hours and 5 minutes gives
                // #9:5#. Days and seconds are dropped.
                return "#" + span.Hours.ToString() + ":" + span.Minutes.ToString() + "#";
            }

            if (value is bool)
            {
                if (!(bool)value)
                {
                    return "false";
                }
                return "true";
            }

            var enumResult = value as Enum;
            if (enumResult != null)
                return Convert.ToInt32(value).ToString() + $" /* {value} */";

            // Anything else is quoted, with single quotes doubled so the literal stays closed.
            return "'" + value.ToString().Replace("'", "''") + "'";
        }
    }


}
