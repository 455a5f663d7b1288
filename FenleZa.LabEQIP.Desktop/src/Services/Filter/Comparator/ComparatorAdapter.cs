/*
 * Chooses a comparator for a property type: a case-sensitivity-aware base comparator by default,
 * replaced by a numeric, date or boolean comparator when the type matches.
 */
using System;
using FenleZa.LabEQIP.Desktop.Core;

namespace FenleZa.LabEQIP.Desktop.Services.Filter.Comparator
{
    public static class ComparatorAdapter
    {
        public static BaseComparator Create(Type type, bool isCaseSensitive)
        {
            var comparator = new BaseComparator(isCaseSensitive);
            // The checks run in sequence and each match overwrites the previous choice, so if a
            // type passed more than one check, the last matching one wins.
            if (type.IsNumeric())
                comparator = new NumericComparator();
            if (type.IsDate())
                comparator = new DateTimeComparator();
            if (type.IsBool())
                comparator = new BooleanComparator();
            return comparator;
        }
    }
}
