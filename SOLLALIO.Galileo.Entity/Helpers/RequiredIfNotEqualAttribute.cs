/*
 * Adds a validation attribute that applies the Required check only when another property of the
 * same object differs from a given value.
 */
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace SOLLALIO.Galileo.Entity.Helpers
{
    public class RequiredIfNotEqualAttribute : RequiredAttribute
    {
        /// <summary>
        /// propertyName names a public property on the validated object; desiredValue is compared
        /// with it as text.
        /// </summary>
        public RequiredIfNotEqualAttribute(string propertyName, object desiredValue)
        {
            PropertyName = propertyName;
            DesiredValue = desiredValue;
        }

        private object DesiredValue { get; set; }

        private string PropertyName { get; set; }

        protected override ValidationResult IsValid(object value, ValidationContext context)
        {
            var instance = context.ObjectInstance;
            var type = instance.GetType();
            // If no public property has that name, GetProperty returns null and this line throws.
            // Both sides go through ToString, so an enum property holding NOT_APPLICABLE equals
            // the string "NOT_APPLICABLE", and two nulls count as equal.
            var propertyValue = type.GetProperty(PropertyName).GetValue(instance, null)?.ToString();
            // True when the values differ; the Required check then runs.
            var valuesDiffer = (propertyValue != DesiredValue?.ToString());
            if (valuesDiffer)
            {
                return base.IsValid(value, context);
            }
            return ValidationResult.Success;
        }
    }
}
