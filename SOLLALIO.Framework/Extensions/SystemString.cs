/*
 * String helpers: Left and Right clip text to a length, the Parse methods turn text into values
 * and return a default on failure, and ToCSVItem renders any value as one CSV field.
 */
using System;

namespace SOLLALIO.Framework.Extensions
{
    public static class SystemString
    {
        /// <summary>
        /// Null or empty input comes back unchanged, and a shorter string is returned whole, so
        /// "abcdef".Left(3) gives "abc". A negative length throws from Substring.
        /// </summary>
        public static string Left(this string value, int length)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            if (value.Length > length)
            {
                value = value.Substring(0, length);
            }
            return value;
        }

        /// <summary>
        /// bool.TryParse accepts only true or false in any letter case, so "1" or "yes" give false,
        /// the same as bad input.
        /// </summary>
        public static bool ParseBoolean(this string value)
        {
            bool returnValue;
            if (bool.TryParse(value, out returnValue))
            {
                return returnValue;
            }
            return false;
        }

        /// <summary>
        /// Parses with the current culture, so the same text can read differently on other
        /// machines. A failure gives DateTime.MinValue, just as failed number parses below give 0.
        /// </summary>
        public static DateTime ParseDateTime(this string value)
        {
            DateTime returnValue;
            if (DateTime.TryParse(value, out returnValue))
            {
                return returnValue;
            }
            return default(DateTime);
        }

        public static double ParseDouble(this string value)
        {
            double returnValue;
            if (double.TryParse(value, out returnValue))
            {
                return returnValue;
            }
            return 0;
        }

        public static int ParseInt(this string value)
        {
            int returnValue;
            if (int.TryParse(value, out returnValue))
            {
                return returnValue;
            }
            return 0;
        }

        /// <summary>
        /// "abcdef".Right(2) gives "ef". A negative length pushes the start index past the end, and
        /// Substring throws.
        /// </summary>
        public static string Right(this string value, int length)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            if (value.Length > length)
            {
                value = value.Substring(value.Length - length);
            }
            return value;
        }

        /// <summary>
        /// Null becomes an empty field that stays unquoted even when forceQuote is set, and
        /// booleans become 1 or 0. A field holding a quote, comma, CR or LF is wrapped in quotes
        /// with inner quotes doubled, so He said "hi" becomes "He said ""hi""".
        /// </summary>
        public static string ToCSVItem(this object item, bool forceQuote)
        {
            if (item == null)
            {
                return string.Empty;
            }

            var text = item.ToString();
            if (item.GetType() == typeof(bool))
            {
                text = text.ToUpper() == "TRUE" ? "1" : "0";
            }
            if (forceQuote || text.IndexOfAny("\",\n\r".ToCharArray()) > -1)
            {
                text = "\"" + text.Replace("\"", "\"\"") + "\"";
            }
            return text;
        }
    }
}
