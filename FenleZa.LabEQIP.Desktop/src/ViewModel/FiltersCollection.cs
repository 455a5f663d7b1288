/*
 * Holds the column filter strings of the current view, keyed by column name, and reports changes
 * through two events. Initialize replaces the whole set and raises FilterCollectionLoaded once,
 * while the indexer setter stores one value and raises FilterValueChanged with its key and value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenleZa.LabEQIP.Desktop.ViewModel
{
    public class FiltersCollection
    {
        public event Action FilterCollectionLoaded;
        public event Action<string, string> FilterValueChanged;
        private readonly Dictionary<string, string> _filters = new Dictionary<string, string>();

        public FiltersCollection()
        {
            _filters = new Dictionary<string, string>();
        }

        public FiltersCollection(Dictionary<string, string> filters)
        {
            Initialize(filters);
        }

        public void Initialize(Dictionary<string, string> filters)
        {
            _filters.Clear();
            if (filters != null)
            {
                // Entries are copied, so later changes to the passed dictionary do not reach this
                // one; a null argument just leaves the collection empty.
                filters.ToList().ForEach(d => _filters.Add(d.Key, d.Value));
            }
            if (FilterCollectionLoaded != null)
            {
                FilterCollectionLoaded();
            }
        }

        public string this[string key]
        {
            get
            {
                // A column with no entry reads as an empty string instead of throwing
                // KeyNotFoundException.
                if (_filters.ContainsKey(key))
                {
                    return _filters[key];
                }
                return string.Empty;
            }
            set
            {
                _filters[key] = value;
                if (FilterValueChanged != null)
                {
                    FilterValueChanged(key, value);
                }
            }
        }
    }
}
