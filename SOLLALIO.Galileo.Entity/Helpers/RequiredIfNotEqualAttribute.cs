using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace SOLLALIO.Galileo.Entity.Helpers
{
    /// <summary>
    /// Applies the Required rule only when another property on the same object differs from a given
    /// value.
    /// </summary>
    public class RequiredIfNotEqualAttribute : RequiredAttribute
    {
        public RequiredIfNotEqualAttribute(string propertyName, object desiredvalue)
        {
            PropertyName = propertyName;
            DesiredValue = desiredvalue;
        }

        private object DesiredValue { get; set; }

        private string PropertyName { get; set; }

        /// <summary>
        /// Both values are compared as strings, so 1 and "1" count as equal, and null is treated as
        /// null on both sides.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext context)
        {
            var instance = context.ObjectInstance;
            var type = instance.GetType();
            // Throws if no public property has that name, because GetProperty then returns null.
            var propertyvalue = type.GetProperty(PropertyName).GetValue(instance, null)?.ToString();
            // True when the values differ, even though it is named equal; the Required check then
            // runs.
            var equal = (propertyvalue != DesiredValue?.ToString());
            if (equal)
            {
                return base.IsValid(value, context);
            }
            return ValidationResult.Success;
        }
    }
}
