// Stand-in for Vici.CoolStorage's CSList, written from this program's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Vici.CoolStorage
{
    internal interface ICSList
    {
        void SaveWith(CSObject parent, RelationMap relation);
    }

    /// <summary>
    /// A list of entities read on first use. A relation's list is saved with its owner: items
    /// added are given the owner's key and saved, items removed by Clear are deleted.
    /// </summary>
    public class CSList<T> : IEnumerable<T>, ICSList where T : CSObject
    {
        private readonly Func<IEnumerable<CSObject>> _loader;
        private readonly List<T> _removed = new List<T>();
        private List<T> _items;

        internal CSList(Func<IEnumerable<CSObject>> loader)
        {
            _loader = loader;
        }

        private List<T> Items => _items ?? (_items = _loader().Cast<T>().ToList());

        public int Count => Items.Count;

        /// <summary>The first item, or null when the list is empty.</summary>
        public T FirstItem => Items.FirstOrDefault();

        public CSList<T> Where(Predicate<T> predicate)
        {
            var matches = Items.FindAll(predicate);
            return new CSList<T>(() => matches);
        }

        public void ForEach(Action<T> action) => Items.ToList().ForEach(action);

        public bool Contains(Predicate<T> predicate) => Items.Exists(predicate);

        public void Add(T item) => Items.Add(item);

        public void Clear()
        {
            _removed.AddRange(Items);
            Items.Clear();
        }

        /// <summary>Deletes every stored item at once and empties the list.</summary>
        public void DeleteAll()
        {
            foreach (var item in Items.ToList())
                item.Delete();
            Items.Clear();
        }

        /// <summary>Drops the loaded items and pending removals; the next use reads again.</summary>
        public void Refresh()
        {
            _items = null;
            _removed.Clear();
        }

        void ICSList.SaveWith(CSObject parent, RelationMap relation)
        {
            foreach (var item in _removed.Where(r => !r.IsNew && !Items.Any(i => ReferenceEquals(i, r))).ToList())
                item.Delete();
            _removed.Clear();
            if (_items == null) return;
            var key = parent.GetColumnValue(relation.LocalKey);
            foreach (var item in _items)
            {
                item.SetColumn(relation.ForeignKey, key);
                if (item.IsNew || item.IsDirty) item.Save();
            }
        }

        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
