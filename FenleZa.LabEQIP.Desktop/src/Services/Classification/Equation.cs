/*
 * Represents one linear constraint or objective over variables x1 to xN. Only the coefficients
 * that were set are kept in a dictionary, so unset ones read as zero. The operator and Value form
 * the right-hand side, and ToString writes the equation out with one-based variable names.
 */
using System;
using System.Collections.Generic;

namespace FenleZa.LabEQIP.Desktop.Services.Classification
{
    [Serializable]
    public class Equation
    {
        private readonly int _equationSize;
        private readonly Dictionary<int, double> _coefficients;

        public Equation(int equationSize, bool isObjective = false)
        {
            _equationSize = equationSize;
            _coefficients = new Dictionary<int, double>();
            IsObjective = isObjective;
        }

        public double this[int index]
        {
            get
            {
                // TryGetValue leaves value at its default of 0 when the index is absent, so an
                // unset coefficient reads as zero.
                double value = 0;
                _coefficients.TryGetValue(index, out value);
                return value;
            }
            set
            {
                // Setting a coefficient overwrites or adds it; setting zero still stores an entry.
                if (_coefficients.ContainsKey(index))
                    _coefficients[index] = value;
                else
                    _coefficients.Add(index, value);
            }
        }

        public int EquationSize
        {
            get { return _equationSize; }
        }

        public EquationOperator Operator { get; set; }

        public double Value { get; set; }
        public bool IsObjective { get; set; }

        public override string ToString()
        {
            // Names are one-based: index 0 prints as x1. For size 2 with coefficients 3 and 4 the
            // text starts "3*x1+ 4*x2 ".
            var equationString = string.Format("{0}*x1", this[0]);
            for (var i = 1; i < _equationSize; i++)
            {
                equationString += string.Format("+ {0}*x{1} ", this[i], i + 1);
            }
            // Any operator outside these three cases adds no symbol, so Value follows the terms
            // directly.
            switch (Operator)
            {
                case EquationOperator.Equal:
                    equationString += " = ";
                    break;
                case EquationOperator.GreaterEqual:
                    equationString += " >= ";
                    break;
                case EquationOperator.LowerEqual:
                    equationString += " <= ";
                    break;
            }
            equationString += Value;
            return equationString;
        }

    }
}
