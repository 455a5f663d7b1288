/*
 * Holds the CoolStorage entities of one type, optionally filtered, loaded once at construction. It
 * stays current by listening to the static save and delete events of CSObject<TEntity>. Listed
 * entities are matched by Id. Changes are made on Items directly, which raises nothing by itself,
 * so each change raises CollectionChanged and the Count/Item[] PropertyChanged by hand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using FenleZa.LabEQIP.Data.Entities;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.ViewModel
{
    public class EntitiesObservableCollection<TEntity> : Collection<TEntity>, INotifyCollectionChanged, INotifyPropertyChanged
        where TEntity : EntityBase<TEntity>
    {
        /// <summary>
        /// The same predicate is used for the initial load and for each saved or deleted entity.
        /// Null means no filtering.
        /// </summary>
        private readonly Predicate<TEntity> _filter;

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var handler = CollectionChanged;
            if (handler != null) handler(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// base(GetAllEntities(filter)) wraps the loaded list. The loader is static because it runs
        /// before _filter is assigned.
        /// </summary>
        public EntitiesObservableCollection(Predicate<TEntity> filter = null)
            : base(GetAllEntities(filter))
        {
            _filter = filter;
            CSObject<TEntity>.AnyObjectSaved += TEntity_AnyObjectSaved;
            CSObject<TEntity>.AnyObjectDeleted += TEntity_AnyObjectDeleted;
        }

        /// <summary>
        /// Copies the CoolStorage list into a new List, so the collection works on its own list.
        /// </summary>
        private static List<TEntity> GetAllEntities(Predicate<TEntity> filter)
        {
            CSList<TEntity> list;
            if (filter != null)
            {
                list = CSObject<TEntity, int>.List().Where(filter);
            }
            else
            {
                list = CSObject<TEntity, int>.List();
            }

            return new List<TEntity>(list);
        }

        /// <summary>
        /// For an entity that passes the filter: with no listed Id it is appended, raising Add,
        /// Count and Item[]. With the same reference already listed, nothing is raised.
        /// </summary>
        private void TEntity_AnyObjectSaved(TEntity entity, EventArgs args)
        {
            // An entity saved so that it no longer passes the filter leaves the list.
            if (_filter != null && !_filter(entity))
            {
                RemoveListed(entity);
                return;
            }

            var oldItem = Items.FirstOrDefault(e => e.Id == entity.Id);
            if (oldItem == null)
            {
                Items.Add(entity);
                OnCollectionChanged(
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Add,
                        entity));
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            }
            else if(!ReferenceEquals(oldItem, entity))
            {
                //AnyObjectSaved event have effect only on save on existing entity with new reference
                var index = Items.IndexOf(oldItem);
                // The swap keeps the position and raises Remove, then Add, so that bound views and
                // converted collections take the saved object.
                Items.Remove(oldItem);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItem));
                Items.Insert(index, entity);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, entity));
                // Count is unchanged by the swap, so only Item[] is raised.
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            }
        }

        private void TEntity_AnyObjectDeleted(TEntity entity, EventArgs args)
        {
            // An entity that fails the filter cannot be listed, so there is nothing to remove.
            if (_filter != null && !_filter(entity)) return;

            RemoveListed(entity);
        }

        /// <summary>
        /// Checks by Id first. When no listed entity has that Id, nothing is removed or raised.
        /// </summary>
        private void RemoveListed(TEntity entity)
        {
            if (Items.Any(e => e.Id == entity.Id))
            {
                Items.Remove(entity);
                OnCollectionChanged(
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Remove,
                        entity));
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            }
        }
    }
}
