/*
 * Handles Boolean properties: the operator-free match turns the value into text through the
 * project's BooleanConverter and runs a text Like, while =, <>, < and > cast the value to Boolean
 * and parse the operand into one. LIKE and NOTLIKE stay with the base text comparison of the
 * value's own ToString.
 */
using System;
using FenleZa.LabEQIP.Desktop.Services.Converter;
using FenleZa.LabEQIP.Desktop.Services.Filter.Comparator;

namespace FenleZa.LabEQIP.Desktop.Services.Filter.Comparator
{
    public class BooleanComparator : BaseComparator
    {
        private static readonly BooleanConverter Converter = new BooleanConverter();

        public override Object DefaultValue { get { return true; } }

        public override Boolean Compare(Object propertyValue, String filterValue)
        {
            var str = ToString(propertyValue);              //Конвертируем в строку, либо в верхний регистр
            var val = CaseSensitiveValue(filterValue);      //Конвертируем в строку, либо в верхний регистр            
            return Like(str, val); // чтобы проверить вхождение true: "true".Contains("t") 
        }

        protected override Boolean Equal(Object propertyValue, String filterValue)
        {
            // The cast needs a Boolean; a null value throws, and FilterManager.DoFilter catches
            // that and lets the row pass. DefaultValue is true, so the dry run in CanApplyFilter
            // can always cast.
            var b1 = (Boolean)propertyValue;
            var b2 = ToBool(filterValue);
            return b1.CompareTo(b2) == 0;
        }

        protected override Boolean NotEqual(Object propertyValue, String filterValue)
        {
            return !Equal(propertyValue, filterValue);
        }

        protected override Boolean Less(Object propertyValue, String filterValue)
        {
            var b1 = (Boolean)propertyValue;
            var b2 = ToBool(filterValue);
            // Boolean.CompareTo orders false before true, so "< true" holds only for false and ">
            // false" only for true.
            return b1.CompareTo(b2) < 0;
        }

        protected override Boolean More(Object propertyValue, String filterValue)
        {
            var b1 = (Boolean)propertyValue;
            var b2 = ToBool(filterValue);
            return b1.CompareTo(b2) > 0;
        }

        protected override Boolean NotLike(Object propertyValue, String filterValue)
        {
            return !Like(propertyValue, filterValue);
        }

        private String ToString(object o)
        {
            return CaseSensitiveValue((String)Converter.ConvertTo(o, typeof(String)));
        }

        private Boolean ToBool(object o)
        {
            Boolean result;
            if (Boolean.TryParse((String)o, out result)) return result;     //Проверям, не является ли исходная строка корректным значением булевой переменной
            // Input that Boolean.TryParse rejects goes to the converter; if the converter cannot
            // convert it either, its exception reaches the caller.
            return ((Boolean)Converter.ConvertFrom((String)o));             //Иначе конвертируем с помощью конвертора
        }
    }
}
