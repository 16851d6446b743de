/*
 * Tests a value against a pattern given as text or as a built Regex. A null or empty pattern, or a
 * null Regex, throws. The text overload builds a new Regex on each call, and IsMatch finds a match
 * anywhere unless the pattern is anchored, so \d accepts a1b.
 */
using System;
using System.Text.RegularExpressions;

namespace SOLLALIO.Framework.Validation
{
    public static class RegexValidator
    {
        public static bool IsValid(string pattern, string value)
        {
            if (string.IsNullOrEmpty(pattern))
            {
                throw new ArgumentException("Pattern value is not set which is unsupported by the validator.");
            }
            var regex = new Regex(pattern);
            return IsValid(regex, value);
        }

        public static bool IsValid(Regex regex, string value)
        {
            if (regex == null)
            {
                throw new ArgumentNullException("regex");
            }
            return regex.IsMatch(value);
        }
    }
}
