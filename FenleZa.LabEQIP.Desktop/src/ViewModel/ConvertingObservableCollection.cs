/*
 * Keeps an ObservableCollection of converted items in step with a source collection. Every source
 * item is converted once in the constructor, and _map links each source item to its result. Later
 * source Adds are converted and appended at the end, whatever their source index. Source Removes
 * remove the exact converted instance found through the map, without converting again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace FenleZa.LabEQIP.Desktop.ViewModel
{
    //Only Add and Remove coll change are supported
    public class ConvertingObservableCollection<TIn, TOut> : ObservableCollection<TOut>
    {
        /// <summary>
        /// inCollection must also implement INotifyCollectionChanged, or the cast after the loop
        /// throws.
        /// </summary>
        public ConvertingObservableCollection(IEnumerable<TIn> inCollection, Func<TIn, TOut> convertFunc)
        {
            _convertFunc = convertFunc;
            _map = new Dictionary<TIn, TOut>();
            foreach (var item in inCollection)
            {
                var result = _convertFunc(item);
                Add(result);
                _map[item] = result;
            }

            ((INotifyCollectionChanged)inCollection).CollectionChanged += InCollectionOnCollectionChanged;
        }

        private void InCollectionOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Add && args.NewItems != null)
            {
                foreach (TIn newItem in args.NewItems)
                {
                    var result = _convertFunc(newItem);
                    Add(result);
                    _map[newItem] = result;
                }
            }
            if (args.Action == NotifyCollectionChangedAction.Remove && args.OldItems != null)
            {
                foreach (TIn removedItem in args.OldItems)
                {
                    // Looks up the converted object stored for this source item, removes it, and
                    // then drops the map entry.
                    Remove(_map[removedItem]);
                    _map.Remove(removedItem);
                }
            }   
        }

        private readonly Func<TIn, TOut> _convertFunc;
        private readonly Dictionary<TIn, TOut> _map;
    }
}
