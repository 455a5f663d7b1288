/*
 * Stores filter outcomes by row key and column name, and keeps for each row the AND of its column
 * outcomes so the view can ask about a whole row with one lookup. Every write and every column
 * removal recomputes the affected row, and anything never written reads as true.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenleZa.LabEQIP.Desktop.Services.Filter.Collections
{
    /// <summary>
    /// Таблицы результатов.
    /// Каждая строка таблицы содержит результат фильтрации по отдельной колонке.
    /// Таблица имеет два уровня ключей, первый это хэш объекта в сторке, 
    /// второй - колонка с фильтром (название).
    /// </summary>
    public class FilterResultsCollection
    {
        private readonly Dictionary<Int64, Dictionary<String, Boolean>> _table = new Dictionary<Int64, Dictionary<String, Boolean>>();
        private readonly Dictionary<Int64, Boolean> _rowResults = new Dictionary<Int64, Boolean>();

        public Boolean this[Int64 index]
        {
            // A row that no filter has touched passes.
            get { return _rowResults.ContainsKey(index) ? _rowResults[index] : true; }
        }

        public Boolean this[Int64 index, String key]
        {
            get { return _table.ContainsKey(index) && _table[index].ContainsKey(key) ? _table[index][key] : true; }

            set
            {
                if (_table.ContainsKey(index))
                {
                    if (_table[index].ContainsKey(key)) _table[index][key] = value;
                    else _table[index].Add(key, value);
                }
                else
                {
                    _table.Add(index, new Dictionary<String, Boolean> { { key, value } });
                }
                // Example: a row holding {A: true, B: false} reads false; setting B to true makes
                // the row read true.
                UpdateRowResult(index, _table[index].Values);
            }
        }

        public void Clear()
        {
            _table.Clear();
            _rowResults.Clear();
        }

        public void RemoveColumn(String column)
        {
            foreach (var row in _table)
            {
                if (row.Value.ContainsKey(column))
                {
                    row.Value.Remove(column);
                    // A row whose last column is removed has no values left, and Contains(false)
                    // over an empty set is false, so the row reads true again.
                    UpdateRowResult(row.Key, _table[row.Key].Values);
                }
            }
        }

        private void UpdateRowResult(Int64 keyRow, IEnumerable<Boolean> collection)
        {
            var result = !collection.Contains(false);

            if (_rowResults.ContainsKey(keyRow)) _rowResults[keyRow] = result;
            else _rowResults.Add(keyRow, result);
        }
    }
}
