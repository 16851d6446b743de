/*
 * Reports whether a value equals any entry of a list of allowed strings, scanning in order and
 * stopping at the first match. The two-argument form ignores case using the current culture. An
 * empty list gives false, and a null value matches only a null entry.
 */
using System;

namespace SOLLALIO.Framework.Validation
{
    public static class StringOptionsValidator
    {
        public static bool IsValid(string[] validValues, string value,
            StringComparison comparisonType)
        {
            for (int i = 0; i < validValues.Length; i++)
            {
                if (string.Equals(validValues[i], value, comparisonType))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsValid(string[] validValues, string value)
        {
            return StringOptionsValidator.IsValid(validValues, value, 
                StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
