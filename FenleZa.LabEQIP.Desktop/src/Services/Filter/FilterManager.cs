/*
 * Filters a collection view of T column by column. For each column, an expression is first dry-run
 * against the comparator's DefaultValue; if that yields a result, it is evaluated for every source
 * item by reading the property through reflection and running PostfixNotationExpression, and the
 * outcome is stored in FilterResultsCollection under the item's hash code. The view's Filter
 * predicate only reads the combined row result. The background and batch overloads take a lock on
 * _filterResults, since the calculator, references, current filter pair and results are shared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using FenleZa.LabEQIP.Desktop.Services.Filter.Collections;
using FenleZa.LabEQIP.Data.Entities;
using NLog;

using Application = System.Windows.Application;
using Logger = NLog.Logger;

namespace FenleZa.LabEQIP.Desktop.Services.Filter
{
    public class FilterManager<T> where T : class
    {
        protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly PostfixNotationExpression _postfixCalculator;  // Класс для вычисления логического выражения в фильтре
        private readonly FilterReferenceCollection _filterReferences;   // Кеширование свойств, полей, атрибутов итд.
        private readonly FilterResultsCollection _filterResults;        // Кеширование результата фильтрации 
        private readonly Dictionary<string, string> _filterValues;
        /// <summary>
        /// Set by CanApplyFilter and read straight after by Apply.
        /// </summary>
        private KeyValuePair<string, string> _currentFilterValue;
        /// <summary>
        /// Passed into every reference lookup, which copies it onto the cached comparator.
        /// </summary>
        private bool _isCaseSensitive;

        public ICollectionView View { get; private set; }

        /// <summary>
        /// This constructor leaves View null, so only the overloads that take an item can be used.
        /// </summary>
        public FilterManager(bool isCaseSensitive = false)
        {
            _postfixCalculator = new PostfixNotationExpression();
            _filterValues = new Dictionary<string, string>();
            _filterReferences = new FilterReferenceCollection(isCaseSensitive);
            _filterResults = new FilterResultsCollection();

            _isCaseSensitive = isCaseSensitive;
        }

        public FilterManager(IEnumerable<T> itemsSource, bool isCaseSensitive = false)
            : this(isCaseSensitive)
        {
            // GetDefaultView returns the collection's shared default view, so the Filter set here
            // applies wherever that default view is bound.
            View = CollectionViewSource.GetDefaultView(itemsSource);
            View.Filter = Filter;
        }

        public void ApplyFilter(String column, String filterString)
        {
            // Выполняем фильтрацию в отдлельном потоке для избежания подвисаний в UI
            var backgroundWorker = new BackgroundWorker();
            // Runs are serialised: they share the calculator, the references and the result cache.
            backgroundWorker.DoWork += (sender, e) => { lock (_filterResults) e.Result = Apply(column, filterString); };
            backgroundWorker.RunWorkerCompleted += (sender, e) =>
                                                       {
                                                           // Apply returns false for an expression that cannot
                                                           // be evaluated, so the view keeps its old filtering;
                                                           // an accepted or cleared filter refreshes on the UI
                                                           // dispatcher once it is idle.
                                                           if (!e.Cancelled && e.Error == null && (Boolean) e.Result)
                                                               Application.Current.Dispatcher.BeginInvoke(
                                                                   DispatcherPriority.SystemIdle,
                                                                   new Action(() => View.Refresh()));
                                                       };
            backgroundWorker.RunWorkerAsync();
        }

        public void ApplyFilter(String column, String filterString, Boolean isCaseSensitive)
        {
            _isCaseSensitive = isCaseSensitive;
            ApplyFilter(column, filterString);
        }

        public void ApplyFilter(Dictionary<String, String> filterCollection)
        {
            lock (_filterResults)
            {
                // The batch replaces all filters: results are cleared first, so a column missing
                // from the batch stops restricting rows.
                _filterValues.Clear();
                _filterResults.Clear();

                foreach (var filter in filterCollection)
                {
                    Apply(filter.Key, filter.Value);
                }
            }

            // Unlike the single-column overload, this refreshes synchronously on the calling
            // thread.
            View.Refresh();
        }

        public Boolean ApplyFilter(IEnumerable<FilterColumn> columns, Object item)
        {
            // ToDictionary throws if two columns share a name.
            return ApplyFilter(columns.ToDictionary(c => c.Column, c => c.ColumnFilter), item);
        }

        public Boolean ApplyFilter(Dictionary<String, String> filterCollection, Object item)
        {
            var result = true;

            // &= evaluates every filter even after one fails; an empty collection lets the item
            // pass.
            foreach (var filter in filterCollection)
                result &= DoFilter(filter.Key, filter.Value, item);

            return result;
        }

        public void ApplyFilter(Dictionary<String, String> filterCollection, Boolean isCaseSensitive)
        {
            _isCaseSensitive = isCaseSensitive;
            ApplyFilter(filterCollection);
        }

        private Boolean Filter(Object item)
        {
            // Items are keyed by GetHashCode, so items with equal hash codes share one row of
            // results; an item never filtered passes.
            return _filterResults[item.GetHashCode()];
        }

        private void DoFilter(KeyValuePair<String, String> currentFilter)
        {
            foreach (var item in View.SourceCollection)
            {
                var hash = item.GetHashCode();
                // Each write recomputes that row's combined result.
                _filterResults[hash, currentFilter.Key] = DoFilter(currentFilter.Key, currentFilter.Value, item);
            }
        }

        private Boolean DoFilter(String column, String filterInput, Object item)
        {
            var result = default(Boolean?);
            try
            {
                // Passing the item means a column the item lacks yields an unstored reference with
                // no PropertyInfo, so the expression is evaluated against null.
                var filterReference = _filterReferences.GetFilterReference(item, column, _isCaseSensitive);
                
                Object propertyValue = (filterReference.PropertyInfo != null)
                                       ? filterReference.PropertyInfo.GetValue(item, null) 
                                       : null;
                result = _postfixCalculator.Calculate(filterInput, propertyValue, filterReference.Comparator);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            // Any exception from reflection, a cast or parsing is logged and, like an expression
            // that cannot be evaluated, lets the item pass.
            return result ?? true;
        }

        private Boolean Apply(String column, String filterString)
        {
            if (String.IsNullOrEmpty(filterString))
            {
                // An empty filter removes the column's stored expression and results if it had
                // any, and is always reported as applied.
                UpdateFilterValues(column, null);
                return true;
            }

            if (CanApplyFilter(column, filterString))
            {
                UpdateFilterValues(_currentFilterValue.Key, _currentFilterValue.Value);
                DoFilter(_currentFilterValue);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Проверяет, можно ли применить введенный фильтр и сохранение результата
        /// </summary>
        private Boolean CanApplyFilter(String column, String filterInput)
        {
            // The typeof(T) lookup needs column to name a public property of T; exceptions from
            // the dry run are not caught here.
            var filterReference = _filterReferences.GetFilterReference(typeof(T), column, _isCaseSensitive);

            // null from the calculator means the expression cannot be evaluated; for example "AND
            // x" becomes "x AND", and AND finds only one operand.
            if (_postfixCalculator.Calculate(filterInput, filterReference.Comparator.DefaultValue, filterReference.Comparator) != null)
            {
                _currentFilterValue = new KeyValuePair<String, String>(column, filterInput);
                return true;
            }
            return false;
        }

        private void UpdateFilterValues(String column, String filterInput)
        {
            if (_filterValues.ContainsKey(column))
            {
                // Example: a stored "Name" filter replaced by null or "" is removed and its
                // results dropped; a column not yet stored is added as given.
                if ((filterInput != null) && (filterInput.Any()))
                    _filterValues[column] = filterInput;
                else
                {
                    _filterValues.Remove(column);
                    _filterResults.RemoveColumn(column);
                }
            }
            else _filterValues.Add(column, filterInput);
        }
    }
}
