/*
 * Caches, per column name, the reflected property and the comparator used to filter on it, so
 * repeated lookups for one column reuse a single FilterReference. Every lookup goes through Find
 * first, which also copies the collection's current case-sensitivity flag onto the cached
 * comparator. A miss builds a reference from the property's type and stores it under the column
 * name. The overload taking an item returns an unstored fallback instead when the item is null or
 * lacks the property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FenleZa.LabEQIP.Desktop.Services.Filter.Comparator;

namespace FenleZa.LabEQIP.Desktop.Services.Filter.Collections
{
    public class FilterReferenceCollection : Dictionary<String, FilterReference>
    {
        private Boolean _isCaseSensitive;

        public FilterReferenceCollection(Boolean isCaseSensitive)
        {
            _isCaseSensitive = isCaseSensitive;
        }

        public FilterReferenceCollection() : this(false)
        {
        }

        public FilterReference GetFilterReference(Object item, String propertyName)
        {
            var reference = Find(propertyName);   // Пытаемся получить из кеша
            if (reference == null && item != null && GetProperty(item.GetType(), propertyName) != null)   // Если не получилось
            {
                reference = Add(item.GetType(), propertyName);  // То создаем новую ссылку
            }
            if (reference == null)
            {
                // Reached when the item is null or has no such property: the reference has no
                // PropertyInfo, so the caller reads a null value, and it is not stored, so the
                // next call builds another one.
                reference = new FilterReference 
                    { 
                        ColumnName = propertyName, 
                        Comparator = new BaseComparator(_isCaseSensitive)
                    };
            }
            return reference;
        }

        public FilterReference GetFilterReference(Object item, String propertyName, Boolean isCaseSensitive)
        {
            // Overwrites the shared flag, not just for this call: later lookups without a flag
            // keep using this value.
            _isCaseSensitive = isCaseSensitive;
            return GetFilterReference(item, propertyName);
        }

        /// <summary>
        /// The name must be a public property of the type, because Add reads the found property's
        /// type without checking that one was found.
        /// </summary>
        public FilterReference GetFilterReference(Type type, String propertyName)
        {
            var reference = Find(propertyName);             // Пытаемся получить из кеша
            if (reference == null)                          // Если не получилось
                reference = Add(type, propertyName);        // То создаем новую ссылку
            return reference;
        }
        
        public FilterReference GetFilterReference(Type type, String propertyName, Boolean isCaseSensitive)
        {
            _isCaseSensitive = isCaseSensitive;
            return GetFilterReference(type, propertyName);
        }

        /// <summary>
        /// Возвращает информацию о свойстве
        /// </summary>
        private PropertyInfo GetProperty(Type itemType, String propertyName)
        {
            // Exact, case-sensitive match among public properties; the dictionary keys are
            // case-sensitive too, so "name" and "Name" are separate columns.
            return itemType.GetProperties().FirstOrDefault(p => p.Name == propertyName);
        }

        private FilterReference Find(String propertyName)
        {
            FilterReference result = null;
            if (ContainsKey(propertyName))
            {
                // A cached comparator is shared by every user of the column, so it always takes
                // the flag of the latest lookup.
                this[propertyName].Comparator.IsCaseSensitive = _isCaseSensitive;
                result = this[propertyName];
            }
            return result;
        }

        private FilterReference Add(Type type, String propertyName)
        {
            var info = GetProperty(type, propertyName);
            var comparator = ComparatorAdapter.Create(info.PropertyType, _isCaseSensitive);

            var reference = new FilterReference { ColumnName = propertyName, PropertyInfo = info, Comparator = comparator };
            // Only reached after Find missed, so the key is not present yet and the dictionary Add
            // does not meet a duplicate.
            Add(propertyName, reference);
            return reference;
        }
    }
}
