namespace SOLLALIO.Framework.Data
{
    /// <summary>
    /// Indicates how to sort a resulting in-memory set of data from any source.
    /// </summary>
    public enum SortOrder
    {
        /// <summary>
        /// Any value other than Ascending makes PropertyComparer sort in descending order.
        /// </summary>
        Ascending = 0,
        Descending = 1
    }
}
