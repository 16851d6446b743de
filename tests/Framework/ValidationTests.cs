/*
 * Checks that IsValid turns false only for Critical and Validation violations, while none at all,
 * Warning and Info leave it valid, and that NonEmptyStringValidator rejects an empty string.
 */
using System.Collections.Generic;
using SOLLALIO.Framework.Validation;
using Xunit;

namespace SOLLALIO.Galileo.Tests.Framework
{
    public class ValidationTests
    {
        class Validated : ValidateableBase
        {
            /// <summary>
            /// Empty by default, so a bare instance reports no violations.
            /// </summary>
            public RuleViolationLevel[] Levels = new RuleViolationLevel[0];
            public override IEnumerable<RuleViolation> GetRuleViolations()
            {
                foreach (var level in Levels)
                    yield return new RuleViolation(level, "message", "Property", string.Empty);
            }
        }

        [Fact]
        public void Required_rule_levels_invalidate_while_warnings_and_info_do_not()
        {
            Assert.True(new Validated().IsValid);
            Assert.True(new Validated { Levels = new[] { RuleViolationLevel.Warning, RuleViolationLevel.Info } }.IsValid);
            Assert.False(new Validated { Levels = new[] { RuleViolationLevel.Critical } }.IsValid);
            Assert.False(new Validated { Levels = new[] { RuleViolationLevel.Validation } }.IsValid);
            Assert.False(NonEmptyStringValidator.IsValid(""));
        }
    }
}
