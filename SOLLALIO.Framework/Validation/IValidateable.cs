using System.Collections.Generic;

namespace SOLLALIO.Framework.Validation
{
    /// <summary>
    /// Provides a mechanism for validating one's object for rules.
    /// </summary>
    public interface IValidateable
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        bool IsValid { get; }

        #endregion Properties


        #region Methods

        /// <summary>
        /// Gets all rule violations for an instance.
        /// </summary>
        /// <returns>An IEnumerable of rule violations.</returns>
        IEnumerable<RuleViolation> GetRuleViolations();

        #endregion Methods
    }
}
