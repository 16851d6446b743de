/*
 * Accepts a USA number as three digits starting 2-9, then three digits and four digits,
 * dash-separated, matching the whole string. 212-555-0100 passes, while 112-555-0100 and (212)
 * 555-0100 fail.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SOLLALIO.Framework.Validation
{
    public static class PhoneNumberValidator
    {
        static IDictionary<string, Regex> CountryRegexData = new Dictionary<string, Regex>
        { 
            { "USA", new Regex(@"^[2-9]\d{2}-\d{3}-\d{4}$")}
        };

        public static bool IsValid(string value)
        {
            return RegexValidator.IsValid(CountryRegexData["USA"], value);
        }
    }
}
