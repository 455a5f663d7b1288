/*
 * Evaluates a filter expression for one property value in three stages: Parse splits the text into
 * tokens, ConvertToPostfixNotation reorders them by precedence with a stack (brackets 0, OR 1, AND
 * 2, comparisons 3), and Calculate walks the postfix form, letting the comparator decide each
 * comparison and combining booleans with AND and OR. Comparisons are written before their operand,
 * as in "> 5", and bind tighter than AND, so "> 5 AND < 10" becomes "5 > 10 < AND". The last infix
 * string and its postfix form live in fields, so one instance serves one evaluation at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenleZa.LabEQIP.Desktop.Services.Filter.Comparator;

namespace FenleZa.LabEQIP.Desktop.Services.Filter
{
    // http://ru.wikipedia.org/wiki/%D0%90%D0%BB%D0%B3%D0%BE%D1%80%D0%B8%D1%82%D0%BC_%D1%81%D1%82%D0%B0%D0%BD%D1%86%D0%B8%D0%B8
    public class PostfixNotationExpression
    {
        /// <summary>
        /// Lists the bracket, logic and two-operand comparison tokens; the quote null tests are
        /// left out.
        /// </summary>
        public IEnumerable<String> Operators { get { return _operators.Keys.ToList().Except(_unaryOperators); } }

        private readonly String[] _unaryOperators = { "\"", "\"=" };
        private readonly Dictionary<String, Int32> _operators;

        private String _infixExpression;
        private String[] _postfixExpression;

        public PostfixNotationExpression()
        {
            _operators = new Dictionary<string, Int32>
                             {
                                 {"(", 0},
                                 {")", 0},
                                 {"OR", 1},
                                 {"AND", 2},

                                 // операторы сравнения
                                 {">", 3},
                                 {"<", 3},
                                 {"<>", 3},
                                 {"=", 3},
                                 {"<=", 3},
                                 {">=", 3},
                                 {"LIKE", 3},
                                 {"NOTLIKE", 3},
                                 {"\"", 3},
                                 {"\"=", 3}
                             };
        }

        /// <summary>
        /// Разбивает строку на токены
        /// </summary>
        private IEnumerable<String> Parse(String input)
        {
            // The counter moves at the end of each pass, by the raw token length plus any
            // whitespace that follows.
            for (var i = 0; i < input.Length; i += 0)
            {
                var tmpToken = String.Empty + input[i];
                // '(', ')' and '=' are always single-character tokens, so "=5" splits into "=" and
                // "5".
                if ((input[i] != '(') && (input[i] != ')') && (input[i] != '='))
                {
                    // Операторы сравнения символами '>' и '<' могут быть составными
                    if (((input[i] == '>') || (input[i] == '<')) || (input[i] == '\"'))
                    {
                        // '<', '>' and the quote absorb a following run of '>' and '=': "<=",
                        // "<>", ">=" and the quote-equals test come out whole, while "<10" yields
                        // "<" and then "10".
                        for (var j = i + 1; (j < input.Length) && ((input[j] == '>') || (input[j] == '=')); j++)
                        {
                            tmpToken += input[j];
                        }
                    }
                    else if (input[i] != ' ')
                    {
                        // Operands and words run to the next space or ')', so "abc)" yields "abc"
                        // and then ")"; an operand cannot contain a space.
                        for (var j = i + 1; (j < input.Length) && (input[j] != ' ') && (input[j] != ')'); j++)
                        {
                            tmpToken += input[j];
                        }
                    }
                }
                // Operator words are upper-cased so "and" and "like" are recognised; operands keep
                // their case.
                if (_operators.ContainsKey(tmpToken.ToUpper())) tmpToken = tmpToken.ToUpper();
                yield return tmpToken.Trim();

                i += tmpToken.Length;
                for (; (i < input.Length) && Char.IsWhiteSpace(input[i]); i++)
                {
                }
            }
        }

        public String[] ConvertToPostfixNotation(String infixExpression)
        {
            var result = new List<String>();
            var notationStack = new Stack<String>();

            foreach (var token in Parse(infixExpression))
            {
                if (_operators.ContainsKey(token))
                {
                    // '(' is always pushed; ')' pops operators into the output until the matching
                    // '('.
                    if ((notationStack.Count > 0) && (!token.Equals("(")))
                    {
                        if (token.Equals(")"))
                        {
                            var notationToken = notationStack.Pop();
                            while (notationToken != "(")
                            {
                                result.Add(notationToken);
                                // An unmatched ')' closes everything before it.
                                notationToken = (notationStack.Count > 0) ? notationStack.Pop() : "(";
                            }
                        }
                        else if (_operators[token] > _operators[notationStack.Peek()])
                            notationStack.Push(token);
                        else
                        {
                            while ((notationStack.Count > 0) && !(_operators[token] > _operators[notationStack.Peek()]))
                                result.Add(notationStack.Pop());
                            notationStack.Push(token);
                        }
                    }
                    else if (!token.Equals(")")) notationStack.Push(token);   // An unmatched ')' on an empty stack is dropped.
                }
                else result.Add(token);
            }

            // Stack enumeration runs top to bottom, the same order as popping. Example: "a OR b
            // AND c" leaves AND above OR and gives "a b c AND OR".
            if (notationStack.Count > 0) result.AddRange(notationStack);

            return result.ToArray();
        }

        /// <summary>
        /// Вычисляет логическое выражение фильтра для значения свойства.
        /// </summary>
        /// <param name="infixExpression">Инфиксная запись</param>
        /// <param name="propertyValue">Значение свойства</param>
        /// <param name="comparator">Класс для сравнения</param>
        /// <returns>
        ///  <c>true</c>, <c>false</c> или <c>null</c> - невозможно вычислить выражение
        /// </returns>
        public Boolean? Calculate(String infixExpression, Object propertyValue, BaseComparator comparator)
        {
            // Compared by string equality, so the same filter applied to every item reuses the
            // postfix array; any other string rebuilds it.
            if (_infixExpression != infixExpression)
            {
                _infixExpression = infixExpression;
                _postfixExpression = ConvertToPostfixNotation(_infixExpression);
            }
            return Calculate(_postfixExpression, propertyValue, comparator);
        }

        public Boolean? Calculate(String[] postfixExpression, Object propertyValue, BaseComparator comparator)
        {
            // Operands stay strings; each comparison result is pushed back as "True" or "False",
            // which TryCalc later parses into a boolean.
            var stack = new Stack<String>();
            var queue = new Queue<String>(postfixExpression);
            while (queue.Count >= 0)
            {
                String token;
                if (queue.Count > 0)
                    token = queue.Dequeue();
                else
                    break;

                if (!_operators.ContainsKey(token)) stack.Push(token);
                else if (CurrentCalculate(propertyValue, stack, comparator, token) is Boolean value) stack.Push(value.ToString());
                else return null;   // AND or OR short of an operand: the expression cannot be evaluated.
            }
            // An empty expression leaves the stack empty and gives null; with several leftovers
            // only the top one is used.
            return TryGetResult(propertyValue, stack, comparator);
        }

        /// <summary>
        /// A comparison takes the most recent operand. With none, it compares against an empty
        /// string. The quote-based null tests take no operand.
        /// </summary>
        private Boolean? CurrentCalculate(Object propertyValue, Stack<String> stack, BaseComparator comparator, String operation)
        {
            switch (operation)
            {
                case "OR":
                    return Or(propertyValue, stack, comparator);
                case "AND":
                    return And(propertyValue, stack, comparator);
                default:
                    // Example: for "5 >" the ">" pops "5" and calls Compare(value, "5", ">"); the
                    // quote tests never pop.
                    if (stack.Count > 0 && !_unaryOperators.Contains(operation)) return comparator.Compare(propertyValue, stack.Pop(), operation);
                    return comparator.Compare(propertyValue, String.Empty, operation);
            }
        }

        private Boolean? And(Object propertyValue, Stack<String> stack, BaseComparator comparator)
        {
            if (stack.Count >= 2)
            {
                var op1 = TryCalc(propertyValue, stack.Pop(), comparator);
                var op2 = TryCalc(propertyValue, stack.Pop(), comparator);
                // Each popped item is either an earlier result or a bare operand, which gets the
                // operator-free Compare, so "a AND b" becomes "a b AND" and tests both words
                // against the value. The non-short-circuit & evaluates both sides.
                return op1 & op2;
            }
            // With fewer than two operands this gives null, which makes the whole Calculate return
            // null.
            return null;
        }

        private Boolean? Or(Object propertyValue, Stack<String> stack, BaseComparator comparator)
        {
            if (stack.Count >= 2)
            {
                var op1 = TryCalc(propertyValue, stack.Pop(), comparator);
                var op2 = TryCalc(propertyValue, stack.Pop(), comparator);
                return op1 | op2;
            }
            return null;
        }

        private Boolean TryCalc(Object propertyValue, String filterValue, BaseComparator comparator)
        {
            Boolean value;
            // An operand that parses as a boolean is taken as that value instead of being
            // compared.
            if (!Boolean.TryParse(filterValue, out value)) return comparator.Compare(propertyValue, filterValue);
            return value;
        }

        private Boolean? TryGetResult(Object propertyValue, Stack<String> stack, BaseComparator comparator)
        {
            if (stack.Count > 0) return TryCalc(propertyValue, stack.Pop(), comparator);
            return null;
        }
    }
}
