namespace SOLLALIO.Framework.Validation
{
    /// <summary>
    /// Describes a rule and the validation violations.
    /// </summary>
    public enum RuleViolationLevel
    {
        /// <summary>
        /// A rule violation for the item, the validation failed.
        /// </summary>
        Error = 0,

        /// <summary>
        /// A failed rule that must be met: counts as Error.
        /// </summary>
        Critical = Error,

        /// <summary>
        /// A failed validation rule: counts as Error.
        /// </summary>
        Validation = Error,

        /// <summary>
        /// A warning for this instance, but not a rule violation.
        /// </summary>
        Warning = 1,

        /// <summary>
        /// An informational mesage for this instance.
        /// </summary>
        Info = 2
    }
}
