/*
 * Presents several lists as one read-only list, where a global index runs through the lists in the
 * order they were passed. Nothing is cached: indexing, Count, search and enumeration read the
 * inner lists live on every call. Add and Remove notifications from inner lists that implement
 * INotifyCollectionChanged are re-raised from this object, first as Count and Item[]
 * PropertyChanged and then as CollectionChanged. Dispose detaches those handlers. Every mutating
 * member throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace FenleZa.LabEQIP.Desktop.ViewModel
{
    public class CompositeObservableCollection<TItem> : IList<TItem>, IList, INotifyCollectionChanged, INotifyPropertyChanged, IDisposable
        where TItem:class
    {
        /// <summary>
        /// The order of this list defines the global index. It is copied from the params array, but
        /// the inner lists are the caller's own instances.
        /// </summary>
        private readonly List<IList<TItem>> _collections;
        /// <summary>
        /// Returned by SyncRoot, though nothing in this class locks on it.
        /// </summary>
        private readonly object _syncRoot = new object();
        
        /// <summary>
        /// Only lists that implement INotifyCollectionChanged are subscribed. Changes to other
        /// lists still appear on the next read but raise no event here.
        /// </summary>
        public CompositeObservableCollection(params IList<TItem>[] collections)
        {
            _collections = new List<IList<TItem>>(collections);
            foreach (var collection in _collections)
            {
                var c = collection as INotifyCollectionChanged;
                if (c != null)
                    c.CollectionChanged += HandleCollectionChanged;
            }
        }
     
        /// <summary>
        /// Uses the same cast over the same lists as the constructor, so each handler added there
        /// is removed here.
        /// </summary>
        public void Dispose()
        {
            foreach (var collection in _collections)
            {
                var c = collection as INotifyCollectionChanged;
                if (c != null)
                    c.CollectionChanged -= HandleCollectionChanged;
            }
        }

        /// <summary>
        /// An Add or Remove is forwarded as a single-item event carrying the first entry of
        /// NewItems or OldItems, with no index. The sender is this composite, not the inner list.
        /// </summary>
        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                RaiseEvents(NotifyCollectionChangedAction.Add, e.NewItems[0]);
            }
            else if(e.Action == NotifyCollectionChangedAction.Remove)
            {
                RaiseEvents(NotifyCollectionChangedAction.Remove, e.OldItems[0]);
            }
            else if(e.Action == NotifyCollectionChangedAction.Replace)
            {
                throw new NotImplementedException("CompositeObservableCollection: Replace action is not implemented");
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                throw new NotImplementedException("CompositeObservableCollection: Move action is not implemented");
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                throw new NotImplementedException("CompositeObservableCollection: Reset action is not implemented");
            }
        }

        /// <summary>
        /// Count and Item[] are raised before CollectionChanged. A null item selects the event-args
        /// constructor that takes only the action.
        /// </summary>
        private void RaiseEvents(NotifyCollectionChangedAction action, object item = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Count"));
                PropertyChanged(this, new PropertyChangedEventArgs("Item[]"));
            }
            if (CollectionChanged != null)
            {
                if(item == null)
                    CollectionChanged(this, new NotifyCollectionChangedEventArgs(action));
                else
                    CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, item));
            }
        }
        
        /// <summary>
        /// Walks the inner lists in order, keeping a list index and a position within that list. It
        /// reads live and has no version check, so changes made during enumeration show up at once.
        /// </summary>
        public class Enumerator : IEnumerator<TItem>, IEnumerator
        {
            private readonly List<IList<TItem>> _collections;
            private int _indexInCollection;
            private int _currentCollection;
            private object _currentItem;

            internal Enumerator(List<IList<TItem>> collections)
            {
                _collections = collections;
                _indexInCollection = 0;
                _currentItem = null;
            }

            public bool MoveNext()
            {
                // Skips lists that are exhausted or empty. For example, with lists of counts 0 and
                // 2, the first call moves past list 0 and returns item 0 of list 1.
                while (_currentCollection < _collections.Count && _indexInCollection == _collections[_currentCollection].Count)
                {
                    _currentCollection++;
                    _indexInCollection = 0;
                }

                // Past the last list, Current becomes null. Later calls keep returning false,
                // because _currentCollection stays equal to the list count.
                if (_currentCollection == _collections.Count)
                {
                    _currentItem = null;
                    return false;
                }

                // Reads the item first and then advances, so _indexInCollection always points at
                // the next item to return.
                _currentItem = _collections[_currentCollection][_indexInCollection];
                _indexInCollection++;
                return true;
            }

            public object Current { get { return _currentItem; } }

            void IEnumerator.Reset()
            {
                _currentCollection = 0;
                _indexInCollection = 0;
                _currentItem = null;
            }

            /// <summary>
            /// The typed Current casts the stored object with as.
            /// </summary>
            TItem IEnumerator<TItem>.Current { get { return Current as TItem; } }

            /// <summary>
            /// Left empty because the enumerator holds no resources.
            /// </summary>
            public void Dispose()
            {
                
            }
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            return new Enumerator(_collections);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        
        public void Add(TItem item)
        {
            throw new NotSupportedException("CompositeObservableCollection is read-only!");
        }

        public int Add(object value)
        {
            throw new NotSupportedException("CompositeObservableCollection is read-only!");
        }

        /// <summary>
        /// A null value or one that is not a TItem returns false without asking the lists.
        /// </summary>
        public bool Contains(object value)
        {
            var v = value as TItem;
            if (v == null) return false;
            return GetContains(v);
        }

        public void Clear()
        {
            throw new NotSupportedException("CompositeObservableCollection is read-only!");
        }

        /// <summary>
        /// A null value or one that is not a TItem gives -1 without searching.
        /// </summary>
        public int IndexOf(object value)
        {
            var v = value as TItem;
            if (v == null) return -1;
            return GetIndexOf(v);
        }

        public void Insert(int index, object value)
        {
            throw new NotSupportedException("CompositeObservableCollection is read-only!");
        }

        public void Remove(object value)
        {
            throw new NotSupportedException("CompositeObservableCollection is read-only!");
        }

        public bool Contains(TItem item)
        {
            return GetContains(item);
        }

        public void CopyTo(TItem[] array, int index)
        {
            DoCopyTo(array, index);
        }

        public bool Remove(TItem item)
        {
            throw new NotSupportedException("CompositeObservableCollection is read-only!");
        }

        public void CopyTo(Array array, int index)
        {
            DoCopyTo(array, index);
        }

        public int Count
        {
            // Recomputed on each access by summing the inner counts.
            get { return _collections.Sum(c => c.Count); }
        }

        public object SyncRoot
        {
            get { return _syncRoot; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        public int IndexOf(TItem item)
        {
            return GetIndexOf(item);
        }

        public void Insert(int index, TItem item)
        {
            throw new NotSupportedException("CompositeObservableCollection is read-only!");
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException("CompositeObservableCollection is read-only!");
        }
        
        object IList.this[int index]
        {
            get { return GetByIndex(index); }
            set { throw new NotSupportedException("CompositeObservableCollection is read-only!"); }
        }

        public TItem this[int index]
        {
            get { return GetByIndex(index); }
            set { throw new NotSupportedException("CompositeObservableCollection is read-only!"); }
        }

        /// <summary>
        /// Subtracts each list's count until the index falls inside a list. With lists of 3 and 4
        /// items, index 5 becomes 2 after the first list and returns the second list's item 2. An
        /// empty composite or an out-of-range index throws before the loop.
        /// </summary>
        private TItem GetByIndex(int index)
        {
            if (Count == 0 || index < 0 || index >= Count)
                throw new ArgumentOutOfRangeException();

            foreach (var c in _collections)
            {
                if (index < c.Count)
                {
                    return c[index] == null ? default(TItem) : c[index];
                }
                index -= c.Count;
            }

            throw new InvalidOperationException("CompositeObservableCollection: Unreachable code!");
        }
        
        /// <summary>
        /// Returns the first match, offset by the counts of the lists before it. An item at
        /// position 1 of the second list, after a first list of 3, gives 4. When an item is
        /// duplicated, the earliest list wins.
        /// </summary>
        private int GetIndexOf(TItem item)
        {
            var offset = 0;
            foreach (var c in _collections)
            {
                var index = c.IndexOf(item);
                if (index > -1)
                    return index + offset;

                offset += c.Count;
            }
            return -1;
        }

        /// <summary>
        /// Copies the lists back to back starting at index. The array must be a TItem[] because of
        /// the cast, and it must have room for Count items from index.
        /// </summary>
        private void DoCopyTo(Array array, int index)
        {
            foreach (var c in _collections)
            {
                c.CopyTo((TItem[])array, index);
                index += c.Count;
            }
        }

        /// <summary>
        /// Stops at the first list that contains the item.
        /// </summary>
        private bool GetContains(TItem item)
        {
            return _collections.Any(c => c.Contains(item));
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        public event NotifyCollectionChangedEventHandler CollectionChanged;
    }
}
