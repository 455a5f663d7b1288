// Stand-in for Vici.CoolStorage's CSObject, written from this program's callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Vici.CoolStorage
{
    public delegate void CSObjectEventHandler<in T>(T sender, EventArgs e);

    /// <summary>
    /// A stored row. Entities are abstract classes; a subclass made at run time routes their
    /// abstract properties to GetPropertyValue/SetPropertyValue, which keep the row's column values
    /// and the related objects read or assigned so far.
    /// </summary>
    public abstract class CSObject
    {
        [ThreadStatic] private static HashSet<CSObject> _saving;

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, object> _related = new Dictionary<string, object>();

        public bool IsNew { get; private set; } = true;

        public bool IsDirty { get; private set; }

        private TypeMap _map;

        internal TypeMap Map => _map ?? (_map = TypeMap.Get(GetType()));

        /// <summary>The primary key, or null while there is none.</summary>
        internal object KeyValue
        {
            get
            {
                var key = GetColumnValue(Map.Key);
                return key == null || Convert.ToInt64(key) == 0 ? null : key;
            }
        }

        protected object GetPropertyValue(string propertyName)
        {
            var map = Map;
            if (map.Relations.TryGetValue(propertyName, out var relation))
                return GetRelation(relation);
            return ValueConverter.To(GetColumnValue(propertyName), map.Scalars[propertyName].PropertyType);
        }

        protected void SetPropertyValue(string propertyName, object value)
        {
            if (!Map.Relations.TryGetValue(propertyName, out var relation))
            {
                SetColumn(propertyName, value);
                return;
            }
            if (relation.IsToOne && !relation.SharesKey)
                SetColumn(relation.LocalKey, (value as CSObject)?.KeyValue);
            _related[relation.Name] = value;
            IsDirty = true;
        }

        /// <summary>
        /// A key column follows the object assigned to a relation over it (its key may come only
        /// when it is saved); a shared primary key follows it only while this row has none.
        /// </summary>
        internal object GetColumnValue(string column)
        {
            _values.TryGetValue(column, out var value);
            foreach (var relation in Map.RelationsOver(column))
            {
                if (relation.SharesKey && value != null && Convert.ToInt64(value) != 0) continue;
                if (_related.TryGetValue(relation.Name, out var target) && target != null)
                    return ((CSObject)target).GetColumnValue(relation.ForeignKey);
            }
            return value;
        }

        /// <summary>Sets a column; a relation read over it is dropped so that it is read anew.</summary>
        internal void SetColumn(string column, object value)
        {
            var old = GetColumnValue(column);
            foreach (var relation in Map.RelationsOver(column))
                _related.Remove(relation.Name);
            _values[column] = value;
            if (!SameValue(old, value)) IsDirty = true;
        }

        private static bool SameValue(object a, object b)
        {
            if (Equals(a, b)) return true;
            return a is IConvertible && b is IConvertible && !(a is string) && !(b is string)
                && Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture) == Convert.ToString(b, System.Globalization.CultureInfo.InvariantCulture);
        }

        private object GetRelation(RelationMap relation)
        {
            if (_related.TryGetValue(relation.Name, out var loaded)) return loaded;
            object result;
            if (relation.IsToOne)
            {
                _values.TryGetValue(relation.SharesKey ? Map.Key : relation.LocalKey, out var key);
                if (key == null || Convert.ToInt64(key) == 0) return null;
                result = relation.Target.SelectSql(relation.Target.Where(relation.ForeignKey, "@key"), null, new CSParameterCollection { { "@key", key } }, null, 1).FirstOrDefault();
            }
            else
            {
                result = relation.Target.CreateList(() =>
                {
                    var key = GetColumnValue(relation.LocalKey);
                    if (key == null || Convert.ToInt64(key) == 0) return Enumerable.Empty<CSObject>();
                    return relation.Target.SelectSql(relation.ListWhere(), null, new CSParameterCollection { { "@key", key } }, null, 0);
                });
            }
            _related[relation.Name] = result;
            return result;
        }

        internal void LoadRow(string[] columns, object[] row)
        {
            _values.Clear();
            _related.Clear();
            for (int i = 0; i < columns.Length; i++)
                _values[columns[i]] = row[i];
            IsNew = false;
            IsDirty = false;
        }

        internal void MarkClean() => IsDirty = false;

        /// <summary>
        /// Saves new or changed related objects first and takes their keys, then inserts or
        /// updates this row, then saves the lists of its one-to-many relations; all in one
        /// transaction (joining the caller's).
        /// </summary>
        public void Save()
        {
            var saving = _saving ?? (_saving = new HashSet<CSObject>(ReferenceComparer.Instance));
            if (!saving.Add(this)) return;
            try
            {
                var map = Map;
                using (var transaction = new CSTransaction(IsolationLevel.ReadCommitted))
                {
                    foreach (var relation in map.Relations.Values.Where(r => r.IsToOne))
                    {
                        if (!_related.TryGetValue(relation.Name, out var value) || !(value is CSObject target)) continue;
                        if (target.IsNew || target.IsDirty) target.Save();
                        if (!relation.SharesKey)
                            _values[relation.LocalKey] = target.KeyValue;
                        else if (IsNew && target.KeyValue != null)
                            _values[map.Key] = target.KeyValue;
                    }
                    if (IsNew)
                        _values[map.Key] = map.Insert(this);
                    else if (IsDirty)
                        map.Update(this);
                    IsNew = false;
                    IsDirty = false;
                    foreach (var relation in map.Relations.Values.Where(r => r.Kind == RelationKind.OneToMany))
                        if (_related.TryGetValue(relation.Name, out var list) && list is ICSList csList)
                            csList.SaveWith(this, relation);
                    transaction.Commit();
                }
            }
            finally
            {
                saving.Remove(this);
            }
            OnSaved();
        }

        /// <summary>Deletes the row (related rows are left to the caller).</summary>
        public void Delete()
        {
            if (IsNew) return;
            Map.Delete(this);
            OnDeleted();
        }

        internal virtual void OnSaved()
        {
        }

        internal virtual void OnDeleted()
        {
        }

        private sealed class ReferenceComparer : IEqualityComparer<CSObject>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(CSObject x, CSObject y) => ReferenceEquals(x, y);
            public int GetHashCode(CSObject obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }

    public abstract class CSObject<T> : CSObject where T : CSObject<T>
    {
        /// <summary>Raised after any T is inserted or updated.</summary>
        public static event CSObjectEventHandler<T> AnyObjectSaved;

        /// <summary>Raised after any T is deleted.</summary>
        public static event CSObjectEventHandler<T> AnyObjectDeleted;

        private static TypeMap TypeMap => TypeMap.Get(typeof(T));

        /// <summary>A new unsaved T; the values its constructor sets do not count as changes.</summary>
        public static T New() => (T)TypeMap.Create();

        public static T ReadFirst(string filter, params object[] nameValuePairs) => ReadFirst(filter, CSParameterCollection.FromPairs(nameValuePairs).ToArray());

        /// <summary>The first T matching the filter, or null.</summary>
        public static T ReadFirst(string filter, params CSParameter[] parameters) => (T)TypeMap.Select(filter, null, new CSParameterCollection(parameters), 1).FirstOrDefault();

        public static CSList<T> List() => List(null, new CSParameter[0]);

        public static CSList<T> List(string filter, params object[] nameValuePairs) => List(filter, CSParameterCollection.FromPairs(nameValuePairs).ToArray());

        public static CSList<T> List(string filter, params CSParameter[] parameters)
        {
            return new CSList<T>(() => TypeMap.Select(filter, null, new CSParameterCollection(parameters), 0));
        }

        /// <summary>All T sorted by the given properties (a relation sorts by its key).</summary>
        public static CSList<T> OrderedList(string orderBy) => new CSList<T>(() => TypeMap.Select(null, orderBy, new CSParameterCollection(), 0));

        public static CSList<T> All() => List();

        internal override void OnSaved() => AnyObjectSaved?.Invoke((T)this, EventArgs.Empty);

        internal override void OnDeleted() => AnyObjectDeleted?.Invoke((T)this, EventArgs.Empty);
    }

    public abstract class CSObject<T, TKey> : CSObject<T> where T : CSObject<T, TKey>
    {
    }
}
