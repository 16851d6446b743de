using System;
using System.Collections;
using System.Reflection;

namespace SOLLALIO.Framework.Data
{
    /// <summary>
    /// Simple property comparer for use with IBusinessObjects if needing to sort in-memory by a named property.
    /// </summary>
    public class PropertyComparer : IComparer
    {
        #region Fields

        /// <summary>
        /// The name of the property on the value to compare.
        /// </summary>
        protected string _propertyName;

        /// <summary>
        /// Whether or not to sort the data in ASCENDING or DESCENDING order.
        /// </summary>
        protected SortOrder _sortOrder;

        #endregion Fields


        #region Constructors

        /// <summary>
        /// Initializes a new <see cref="PropertyComparer"/> object.
        /// </summary>
        /// <param name="propertyName">The name of the property on the value to compare.</param>
        /// <param name="sortOrder">Whether to sort in ascending or descending order.</param>
        public PropertyComparer(string propertyName, SortOrder sortOrder)
        {
            _propertyName = propertyName;
            _sortOrder = sortOrder;
        }

        #endregion Constructors


        #region Methods

        /// <summary>
        /// Compares the 2 specified properties. If descending sort order is supplied, the values are reversed in the comparison.
        /// </summary>
        public int Compare(object x, object y)
        {
            // A null item keeps a null value, and null values sort first in ascending order and
            // last in descending.
            object propertyValue_x = null;
            object propertyValue_y = null;

            if (x != null)
            {
                // The property is looked up on the runtime type, so a missing name makes
                // GetProperty return null and the GetValue call throws.
                propertyValue_x = x.GetType().GetProperty(_propertyName).GetValue(x, null);
            }

            if (y != null)
            {
                propertyValue_y = y.GetType().GetProperty(_propertyName).GetValue(y, null);
            }

            // A value that does not implement IComparable is treated the same as null.
            var value_x = propertyValue_x as IComparable;
            var value_y = propertyValue_y as IComparable;

            if (_sortOrder == SortOrder.Ascending)
            {
                return CompareValues(value_x, value_y);
            }
            else
            {
                // Descending order swaps the arguments instead of negating the result.
                return CompareValues(value_y, value_x);
            }
        }

        /// <summary>
        /// Compares two values, ordering null values first.
        /// </summary>
        private static int CompareValues(IComparable first, IComparable second)
        {
            if (first == null)
                return (second == null) ? 0 : -1;

            // CompareTo receives a possibly null second value; most framework types rank null
            // below any instance.
            return first.CompareTo(second);
        }

        #endregion Methods
    }
}
