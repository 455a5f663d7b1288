/*
 * Compares one property value with one filter operand as text, picking the comparison by the
 * operator token that PostfixNotationExpression produces. Both sides pass through
 * CaseSensitiveValue first: null becomes an empty string, apostrophes are trimmed from the ends
 * and, unless IsCaseSensitive is set, the text is upper-cased. Typed subclasses override the
 * virtual comparisons and DefaultValue; the >= and <= helpers call the virtual More, Less and
 * Equal, so they follow those overrides.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace FenleZa.LabEQIP.Desktop.Services.Filter.Comparator
{
    public class BaseComparator
    {
        private delegate Boolean CompareFunc(Object propertyValue, String filterValue);
        /// <summary>
        /// Keys match the comparison tokens PostfixNotationExpression recognises; the two quote
        /// tokens are its operand-free null tests.
        /// </summary>
        private readonly Dictionary<String, CompareFunc> _compareFunctions;

        public BaseComparator() : this(false)
        {
        }

        /// <summary>
        /// Sample value that FilterManager runs an expression against to check whether the
        /// expression can be evaluated at all.
        /// </summary>
        public virtual Object DefaultValue { get { return String.Empty; } }

        public BaseComparator(Boolean isCaseSensitive)
        {
            IsCaseSensitive = isCaseSensitive;

            _compareFunctions = new Dictionary<string, CompareFunc>
                {
                    {">", More},
                    {"<", Less},
                    {"<>", NotEqual},
                    {"=", Equal},
                    {"<=", LessEqual},
                    {">=", MoreEqual},
                    {"LIKE", Like},
                    {"NOTLIKE", NotLike},
                    {"\"", NotNull},
                    {"\"=", Null},
                };
        }

        /// <summary>
        /// FilterReferenceCollection overwrites this on every lookup of the column.
        /// </summary>
        public Boolean IsCaseSensitive { get; set; }

        /// <summary>
        /// Сравнение сырых данных
        /// </summary>
        public Boolean Compare(Object propertyValue, String filterValue, String operation)
        {
            CompareFunc func;
            // An unknown token leaves func null, so the call falls back to the operator-free
            // Compare, which is Like here.
            _compareFunctions.TryGetValue(operation, out func);

            return func != null ? func(propertyValue, filterValue) : Compare(propertyValue, filterValue);
        }

        public virtual Boolean Compare(Object propertyValue, String filterValue)
        {
            return Like(propertyValue, filterValue);
        }

        protected virtual Boolean NotLike(Object propertyValue, String filterValue)
        {
            return !Like(propertyValue, filterValue);
        }

        protected virtual Boolean Like(Object propertyValue, String filterValue)
        {
            var property = CaseSensitiveValue(propertyValue);
            var filter = CaseSensitiveValue(filterValue);

            // Example: filter "ab%" becomes "AB%" and is matched as a whole-string pattern against
            // "ABC" (true); without a wildcard, "B" is a substring test on "ABC" (true), and an
            // empty filter matches everything.
            if (filter.Contains("%") || filter.Contains("*")) return RegexCompare(property, filter);
            return property.Contains(filter);
        }

        protected virtual Boolean Null(Object propertyValue, String filterValue)
        {
            if (propertyValue == null) return true;
            // The operand is ignored, and whitespace-only text counts as empty.
            return String.IsNullOrWhiteSpace(propertyValue.ToString());
        }

        protected virtual Boolean NotNull(Object propertyValue, String filterValue)
        {
            return !Null(propertyValue, filterValue);
        }

        protected virtual Boolean MoreEqual(Object propertyValue, String filterValue)
        {
            return More(propertyValue, filterValue) || Equal(propertyValue, filterValue);
        }

        protected virtual Boolean LessEqual(Object propertyValue, String filterValue)
        {
            return Less(propertyValue, filterValue) || Equal(propertyValue, filterValue);
        }

        protected virtual Boolean Equal(Object propertyValue, String filterValue)
        {
            var property = CaseSensitiveValue(propertyValue);
            var filter = CaseSensitiveValue(filterValue);
            // String.CompareTo orders by the current culture, so numbers held as text order by
            // character: "10" sorts before "9".
            return property.CompareTo(filter) == 0;
        }

        protected virtual Boolean NotEqual(Object propertyValue, String filterValue)
        {
            var property = CaseSensitiveValue(propertyValue);
            var filter = CaseSensitiveValue(filterValue);
            return property.CompareTo(filter) != 0;
        }

        protected virtual Boolean Less(Object propertyValue, String filterValue)
        {
            var property = CaseSensitiveValue(propertyValue);
            var filter = CaseSensitiveValue(filterValue);
            return property.CompareTo(filter) < 0;
        }

        protected virtual Boolean More(Object propertyValue, String filterValue)
        {
            var property = CaseSensitiveValue(propertyValue);
            var filter = CaseSensitiveValue(filterValue);
            return property.CompareTo(filter) > 0;
        }

        protected Boolean RegexCompare(String property, String filter)
        {
            filter = filter.Replace("*", "%");
            // Star is folded into percent before escaping, so both act as wildcards; then regex
            // metacharacters get a backslash, '_' becomes '.' (exactly one character) and '%'
            // becomes '.*'. Example: "A_C%" becomes "A.C.*", which matches "ABCDE".
            var pattern = new Regex(@"\.|\$|\^|\{|\[|\(|\||\)|\*|\+|\?|\\").Replace(filter, ch => @"\" + ch).Replace('_', '.').Replace("%", ".*");
            // \A and \z make the pattern span the whole value, and Singleline lets '.' cross line
            // breaks.
            return new Regex(@"\A" + pattern + @"\z", RegexOptions.Singleline).IsMatch(property);
        }

        protected String CaseSensitiveValue(Object o)
        {
            if (o != null)
            {
                // Only apostrophes at the ends are trimmed: "'abc'" gives "ABC" when the
                // comparison is not case-sensitive.
                var value = o.ToString().Trim(new[] { '\'' });
                value = IsCaseSensitive ? value : value.ToUpper();
                return value;
            }
            return string.Empty;
        }
    }
}
