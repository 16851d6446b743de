namespace SOLLALIO.Framework.Logging
{
    /// <summary>
    /// Defines how detailed will be the log output.
    /// </summary>
    public enum LogLevel : byte
    {
        Critical = 0,
        Fatal = Critical,
        Error = 1,
        /// <summary>
        /// Error-severe, so it passes every listener that takes errors.
        /// </summary>
        Exception = Error,
        Warning = 2,
        Warn = Warning,
        /// <summary>
        /// The value 3 is unused; Information is 4.
        /// </summary>
        Information = 4,
        /// <summary>
        /// The most verbose named level.
        /// </summary>
        Debug = 5,
        /// <summary>
        /// A listener at this level takes every entry.
        /// </summary>
        All = byte.MaxValue
    }
}
