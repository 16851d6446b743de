/*
 * Converts DateTime values to and from the SQL Server datetime floor and Unix seconds.
 */
using System;

namespace SOLLALIO.Framework.Extensions
{
    public static class SystemDateTime
    {
        /// <summary>
        /// The earliest date SQL Server's datetime type accepts. DateTime.MinValue is mapped to and
        /// from it.
        /// </summary>
        public static readonly DateTime SqlServerMinValue = new DateTime(1753, 1, 1);

        /// <summary>
        /// Compares only the calendar date, so any time on that first day maps back to MinValue.
        /// </summary>
        public static DateTime FromSqlServer(this DateTime dateTime)
        {
            if (dateTime.Year == 1753 && dateTime.Month == 1 && dateTime.Day == 1)
            {
                return DateTime.MinValue;
            }
            return dateTime;
        }

        public static DateTime FromUnixDateTime(this double value)
        {
            var unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return unixEpoch.AddSeconds(value);
        }

        public static DateTime ToSqlServer(this DateTime dateTime)
        {
            if (dateTime == DateTime.MinValue)
            {
                return SqlServerMinValue;
            }
            return dateTime;
        }

        /// <summary>
        /// Kind is ignored in the subtraction. The result is floored, so 1.9 seconds after the
        /// epoch gives 1 and half a second before it gives -1.
        /// </summary>
        public static double ToUnixDateTime(this DateTime value)
        {
            var unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return Math.Floor((value - unixEpoch).TotalSeconds);
        }
    }
}
