/*
 * Checks an inclusive range: for 1 to 5, both 1 and 5 pass while 0 and 6 fail. An exception from
 * CompareTo, such as on a null value, yields false.
 */
using System;

namespace SOLLALIO.Framework.Validation
{
    public static class NumericRangeValidator
    {
        public static bool IsValid<T>(T value, T min, T max)
            where T : IComparable
        {
            try
            {
                if (value.CompareTo(min) < 0 || value.CompareTo(max) > 0)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
