namespace SOLLALIO.Framework.Logging
{
    /// <summary>
    /// Defines how detailed will be the log output.
    /// </summary>
    public enum LogLevel : byte
    {
        Critical = 0,
        Error = 1,
        Warning = 2,
        /// <summary>
        /// The value 3 is unused; Information is 4.
        /// </summary>
        Information = 4
    }
}
