/*
 * Wraps an lp_solve model for an integer minimization problem. Initialize must come first: it
 * builds an empty model with one integer column per variable. SetEquations then adds the
 * constraints and the objective. Solve writes the model to a log file, solves it and fills the
 * caller's result array. The class keeps a status code across these calls, and Dispose frees the
 * native model.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Common.Interfaces;

namespace FenleZa.LabEQIP.Desktop.Services.Classification
{
    /// <summary>
    /// Материалы: http://lpsolve.sourceforge.net/5.1/Excel.htm 
    /// </summary>
    public class LpSolver: IDisposable
    {
        /// <summary>
        /// An objective equal to this value is treated as "no solution"; lp_solve uses 1e30 as its
        /// default infinity.
        /// </summary>
        private const double IncorrectObjectiveValue = 1e30;
        private const string LastCalculationLogFileName = "last_calculation.log";

        private string _lastCalculationPath;
        /// <summary>
        /// The status carried from adding equations into Solve: -1 before Solve, 3 if a constraint
        /// was rejected, 4 if the objective was rejected, 0 after a clean solve, 5 if the solver
        /// failed.
        /// </summary>
        private int _returnCode;
        private int _equationSize;
        private IntPtr _lp;

        /// <summary>
        /// A scratch buffer that is reused for every row, so each equation's size must not exceed
        /// the size given to Initialize.
        /// </summary>
        private double[] _rows;
        /// <summary>
        /// lp_solve numbers its columns from 1, so position i maps to column i + 1. One fixed array
        /// serves every row.
        /// </summary>
        private int[] _columns;

        static LpSolver()
        {
            LpSolve55Wrapper.Init();
        }

        /// <summary>
        /// Every column is marked integer, so the solver returns whole-number values only. The log
        /// path comes from the IoC container, which must have an IAppDataFolderManager registered.
        /// </summary>
        public void Initialize(int equationSize)
        {
            _returnCode = -1;
            _equationSize = equationSize;
            _rows = new double[equationSize];
            _columns = new int[_equationSize];
            for(int i = 0; i < _equationSize; i++)
                _columns[i] = i + 1; // is fortran array

            _lastCalculationPath = Path.Combine(SimpleIoc.Default.GetInstance<IAppDataFolderManager>().LogsFolder, LastCalculationLogFileName);

            _lp = LpSolve55Wrapper.make_lp(0, _equationSize);
            if (_lp == IntPtr.Zero)
            {
                // At this point _returnCode is still -1, and that value is placed into the
                // message.
                throw new Exception(String.Format(StringResources.Optimization_ErrorConstruct, _returnCode));
            }
            for (int i = 0; i < _equationSize; i++)
            {
                LpSolve55Wrapper.set_int(_lp, i + 1, true);
            }

            LpSolve55Wrapper.set_scaling(_lp, LpSolve55Wrapper.Scales.SCALE_RANGE);
        }

        public void SetEquations(List<Equation> equations)
        {
            // Row mode stays on only until the objective equation is reached: SetObjectiveFunction
            // turns it off, so any equation after the objective is added in normal mode.
            LpSolve55Wrapper.set_add_rowmode(_lp, true);

            foreach(Equation equation in equations)
            {
                SetEquation(equation);
            }
        }
        private void SetEquation(Equation equation)
        {
            if(equation.IsObjective)
                SetObjectiveFunction(equation);
            else
                SetFunction(equation);
        }

        private void SetObjectiveFunction(Equation equation)
        {
            // Only the first EquationSize entries are overwritten; the rest keep values from an
            // earlier row, but only EquationSize of them are passed on.
            for(int i = 0; i < equation.EquationSize; i++)
                _rows[i] = equation[i];

            LpSolve55Wrapper.set_add_rowmode(_lp, false);
            if(!LpSolve55Wrapper.set_obj_fnex(_lp, equation.EquationSize, _rows, _columns))
                _returnCode = 4;

            // The problem is always minimized.
            LpSolve55Wrapper.set_minim(_lp);
        }
        private void SetFunction(Equation equation)
        {
            // Переводим знак равенства
            LpSolve55Wrapper.ConstrTypes equationOperator;
            for (int i = 0; i < equation.EquationSize; i++)
                _rows[i] = equation[i];
            // Any operator other than the two inequalities is added as an equality.
            switch (equation.Operator)
            {
                case EquationOperator.GreaterEqual:
                    equationOperator = LpSolve55Wrapper.ConstrTypes.GE;
                    break;
                case EquationOperator.LowerEqual:
                    equationOperator = LpSolve55Wrapper.ConstrTypes.LE;
                    break;
                default:
                    equationOperator = LpSolve55Wrapper.ConstrTypes.EQ;
                    break;
            }

            if(!LpSolve55Wrapper.add_constraintex(_lp, equation.EquationSize, _rows, _columns, equationOperator, equation.Value))
                _returnCode = 3;
        }

        /// <param name="results">Размерность массива results должна равняться equationsSize</param>
        /// <returns>Код ошибки. 0 - все ок</returns>
        public int Solve(ref double[] results)
        {
            // The model is written out before solving, so the log shows the last model even when
            // solving fails or throws.
            LpSolve55Wrapper.write_lp(_lp, _lastCalculationPath);
            // Only an lp_solve result of 0 (optimal) counts as success; every other solver status
            // becomes 5. A constraint or objective that failed to be added keeps its code 3 or 4.
            _returnCode = LpSolve55Wrapper.solve(_lp) == 0 ? Math.Max(_returnCode, 0) : 5;
            // Example: a rejected constraint (3) followed by a solver result of 0 gives Max(3, 0)
            // = 3, while a clean run gives Max(-1, 0) = 0. results must already have one slot per
            // column, and it is filled even when the status is nonzero.
            LpSolve55Wrapper.get_variables(_lp, results);

            double objectiveValue = LpSolve55Wrapper.get_objective(_lp);
            // An exact match with the sentinel throws instead of returning a code, so callers must
            // handle both outcomes.
            if (objectiveValue.CompareTo(IncorrectObjectiveValue) == 0)
                throw new Exception(StringResources.Optimization_NoSolutions);
            ShowResults(objectiveValue, results);
            return _returnCode;
        }

        private void ShowResults(double objectiveValue, double[] results)
        {
            Debug.WriteLine(StringResources.Optimization_ObjectiveValue + objectiveValue);
            for(int i = 0; i < results.Length; i++)
            {
                // Column names are looked up by 1-based index, matching the offset used for
                // _columns.
                Debug.Write(LpSolve55Wrapper.get_col_name(_lp, i + 1) + @": " + results[i]);
            }
        }

        public void Dispose()
        {
            if (_lp != IntPtr.Zero)
            {
                LpSolve55Wrapper.delete_lp(_lp);
            }
        }

    }
}
