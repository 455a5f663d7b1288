/*
 * Compares a property value against a filter string numerically: both sides are converted to
 * double and compared, and a plain compare with no operator means exact equality.
 */
using System;

namespace FenleZa.LabEQIP.Desktop.Services.Filter.Comparator
{
    public class NumericComparator : BaseComparator
    {
        /// <summary>
        /// The value is a boxed int 0, not a double.
        /// </summary>
        public override object DefaultValue
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// With no operator, a numeric filter tests for equality instead of the base class's
        /// substring match.
        /// </summary>
        public override bool Compare(object propertyValue, string filterValue)
        {
            return Equal(propertyValue,filterValue);
        }

        /// <summary>
        /// Only the property value is rounded, so 3.6 becomes 4 and matches a filter of "4", while
        /// a filter of "4.5" never matches any value. Math.Round's default rounds halves to even,
        /// so 2.5 becomes 2.
        /// </summary>
        protected override bool Like(object propertyValue, string filterValue)
        {
            var propertyNumeric = Math.Round(GetNumeric(propertyValue));
            var filterNumeric = GetNumeric(filterValue);
            return propertyNumeric.CompareTo(filterNumeric) == 0;
        }

        protected override bool Equal(object propertyValue, string filterValue)
        {
            var propertyNumeric = GetNumeric(propertyValue);
            var filterNumeric = GetNumeric(filterValue);
            return propertyNumeric.CompareTo(filterNumeric) == 0;
        }

        protected override bool NotEqual(object propertyValue, string filterValue)
        {
            var propertyNumeric = GetNumeric(propertyValue);
            var filterNumeric = GetNumeric(filterValue);
            return propertyNumeric.CompareTo(filterNumeric) != 0;
        }

        protected override bool Less(object propertyValue, string filterValue)
        {
            var propertyNumeric = GetNumeric(propertyValue);
            var filterNumeric = GetNumeric(filterValue);
            return propertyNumeric.CompareTo(filterNumeric) < 0;
        }

        protected override bool More(object propertyValue, string filterValue)
        {
            var propertyNumeric = GetNumeric(propertyValue);
            var filterNumeric = GetNumeric(filterValue);
            return propertyNumeric.CompareTo(filterNumeric) > 0;
        }

        private double GetNumeric(object o)
        {
            // A null object converts to 0.
            return Convert.ToDouble(o);
        }

        private double GetNumeric(string s)
        {
            double result;
            // If parsing fails, the result stays 0, so an unreadable filter such as "abc" compares
            // as 0. Parsing follows the current culture.
            double.TryParse(s, out result);
            return result;
        }
    }
}
