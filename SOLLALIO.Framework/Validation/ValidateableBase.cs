/*
 * Base for objects that check themselves: subclasses override GetRuleViolations to yield broken
 * rules, and IsValid is true unless at least one of them has Error level.
 */
using System.Collections.Generic;
using System.Linq;

namespace SOLLALIO.Framework.Validation
{
    public abstract class ValidateableBase : IValidateable
    {

        #region Constructor
        public ValidateableBase()
        {

        } 
        #endregion
        #region IValidateable Members

        public bool IsValid
        {
            get
            {
                // Violations are recomputed on every read. The sequence is walked twice, once by
                // Any and once by Count, so an overriding iterator runs twice.
                var ruleViolations = this.GetRuleViolations();

                if (ruleViolations.Any())
                {
                    return ruleViolations.Count(
                        rv => rv.RuleViolationLevel == RuleViolationLevel.Error) <= 0;
                }

                return true;
            }
        }

        /// <summary>
        /// Yields nothing by default, so an object that does not override this is always valid.
        /// </summary>
        public virtual IEnumerable<RuleViolation> GetRuleViolations()
        {
            yield break;
        }

        #endregion
    }
}
