/*
 * Compares date properties by calendar day. The operators =, <>, < and > parse both sides to dates
 * and compare them; the operator-free match renders the parsed filter date as text in the current
 * culture and runs a text Like against the property's date. Single-entry caches keep the last
 * filter string and its parse, so an operand repeated across many rows is parsed once.
 */
using System;
using System.Globalization;

namespace FenleZa.LabEQIP.Desktop.Services.Filter.Comparator
{
    /// <summary>
    /// Класс обеспечивающий сравнение свойств и фильтров с типом DateTime 
    /// </summary>
    public class DateTimeComparator : BaseComparator
    {
        private String _cacheParsedString;
        private String _cacheDateStringInput;
        private DateTime? _cacheParsedDateTime;
        private String _cacheInputString;

        public override Object DefaultValue { get { return DateTime.Today; } }

        public override Boolean Compare(Object propertyValue, String filterValue)
        {
            //Конвертируем строковое представление даты в DateTime без учета времнной зоны, конвертируем фильтр к формату одного разделителя.
            var dt1 = GetDateTime(propertyValue);                   
            var dt2 = GetDateString(filterValue);                
            // dt1.Date is formatted by its own ToString in the same current-culture form as dt2,
            // so a matching day gives equal text; when the filter does not parse, dt2 is empty and
            // every row matches.
            return Like(dt1.Date, dt2);
        }

        protected override Boolean Equal(Object propertyValue, String filterValue)
        {
            var dt1 = GetDateTime(propertyValue);
            var dt2 = GetDateTime(filterValue);

            // dt2 is nullable here; DateTime.CompareTo with a null argument reports the instance
            // as greater, so an unparseable filter makes = false, <> true, > true and < false.
            return dt1.CompareTo(dt2) == 0;
        }

        protected override Boolean NotEqual(Object propertyValue, String filterValue)
        {
            var dt1 = GetDateTime(propertyValue);
            var dt2 = GetDateTime(filterValue);

            return dt1.CompareTo(dt2) != 0;
        }

        protected override Boolean Less(Object propertyValue, String filterValue)
        {
            var dt1 = GetDateTime(propertyValue);
            var dt2 = GetDateTime(filterValue);

            return dt1.CompareTo(dt2) < 0;
        }

        protected override Boolean More(Object propertyValue, String filterValue)
        {
            var dt1 = GetDateTime(propertyValue);
            var dt2 = GetDateTime(filterValue);

            return dt1.CompareTo(dt2) > 0;
        }

        private DateTime GetDateTime(Object o)
        {
            // Convert.ToDateTime gives DateTime.MinValue for a null property.
            return Convert.ToDateTime(o).Date;
        }

        private DateTime? GetDateTime(String s)
        {
            if (s == _cacheInputString) 
                return _cacheParsedDateTime;

            _cacheInputString = s;
            DateTime result;
            if (DateTime.TryParse(s, out result)) _cacheParsedDateTime = result.Date;
            else _cacheParsedDateTime = null;
            return _cacheParsedDateTime;
        }

        private String GetDateString(String s)
        {
            if (_cacheParsedString != null && s == _cacheDateStringInput) 
                return _cacheParsedString;

            // Falls back to a copy with '.' and '-' turned into '/', for input the current culture
            // does not parse as typed.
            var dt = GetDateTime(s) ?? GetDateTime(s.Replace(".", "/").Replace("-", "/"));
            _cacheDateStringInput = s;
            _cacheParsedString = !dt.HasValue ? String.Empty : dt.Value.Date.ToString(CultureInfo.CurrentCulture);
            return _cacheParsedString;
        }
    }
}
