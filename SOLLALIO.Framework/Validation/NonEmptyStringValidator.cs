/*
 * True for any string except null or empty, so whitespace counts as non-empty.
 */
namespace SOLLALIO.Framework.Validation
{
    public static class NonEmptyStringValidator
    {
        public static bool IsValid(string value)
        {
            return !string.IsNullOrEmpty(value);
        }
    }
}
