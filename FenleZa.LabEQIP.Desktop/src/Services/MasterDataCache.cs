/*
 * Lazily builds and caches observable entity collections for binding, one per entity type, plus a
 * variant that puts a single new blank entity ahead of the shared collection. Filter lists are
 * cached per table name in the same way. Each collection is created on first request and returned
 * on every later call, and some types get an ascending Name sort on their default WPF view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using FenleZa.LabEQIP.Data.Entities;
using FilterEntity = FenleZa.LabEQIP.Data.Entities.Filter;
using FenleZa.LabEQIP.Desktop.ViewModel;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.Services
{
    public class MasterDataCache : IMasterDataCache
    {
        /// <summary>
        /// Values are EntitiesObservableCollection&lt;T&gt; held as object because one dictionary
        /// serves many T; GetFor casts them back.
        /// </summary>
        private readonly Dictionary<Type, object> _collections;
        private readonly Dictionary<Type, object> _collectionsWithEmpty;
        private readonly Dictionary<string, IList<FilterEntity>> _filters;

        public MasterDataCache()
        {
            _collections = new Dictionary<Type, object>();
            _collectionsWithEmpty = new Dictionary<Type, object>();
            _filters = new Dictionary<string, IList<FilterEntity>>();
        }

        public IList<T> GetFor<T>() where T : EntityBase<T>
        {
            var key = typeof (T);
            object value;
            if (!_collections.TryGetValue(key, out value))
            {
                value = new EntitiesObservableCollection<T>(null);
                _collections.Add(key, value);

                // The sort is only set up when the collection is first created, so repeated calls
                // don't stack sort descriptions.
                SetupOrderingForCollection(value, key);
            }
            return value as IList<T>;
        }


        public IList<T> GetWithEmptyFor<T>() where T : EntityBase<T>
        {

            var key = typeof (T);
            object value;
            if (!_collectionsWithEmpty.TryGetValue(key, out value))
            {
                // The blank item is created once per type and sits first, followed by the same
                // cached collection GetFor returns.
                value = new CompositeObservableCollection<T>(new IList<T>[] {new[] {CSObject<T>.New()}, GetFor<T>()});
                _collectionsWithEmpty.Add(key, value);

                SetupOrderingForCollection(value, key);
            }
            return value as IList<T>;
        }

		public IList<FilterEntity> GetFiltersFor<T>() where T : EntityBase<T>
		{
			return GetFiltersFor(typeof (T).Name);
		}

		public IList<FilterEntity> GetFiltersFor(string tableName)
		{
			IList<FilterEntity> collection;
			if (!_filters.TryGetValue(tableName, out collection))
			{
				// Matches the table itself or its dotted sub-names: for "Site", "Site" and
				// "Site.Address" match but "SiteType" does not.
				collection = new CompositeObservableCollection<FilterEntity>(
					new IList<FilterEntity>[] {new[] {CSObject<FilterEntity>.New()},
						new EntitiesObservableCollection<FilterEntity>(f => f.TableName == tableName || (f.TableName.StartsWith(tableName) && f.TableName[tableName.Length] == '.'))});
				_filters.Add(tableName, collection);

				SetupOrderingForCollection(collection, typeof(FilterEntity));
			}
			return collection;
		}

        private void SetupOrderingForCollection(object collection, Type type)
        {
            // Types not listed keep their view unsorted.
            if (type == typeof(Equipment) ||
                type == typeof(FacilityLevel) ||
                type == typeof(FacilityType) ||
                type == typeof(Site) ||
                type == typeof(TestType) ||
				type == typeof(FilterEntity))
            {
                SetupOrdering(collection, "Name");
            }
        }

        private void SetupOrdering(object collection, string orderBy)
        {
            // The sort goes on the collection's default view, and a null view is skipped.
            var view = CollectionViewSource.GetDefaultView(collection);
            if (view != null)
            {
                view.SortDescriptions.Add(new SortDescription(orderBy, ListSortDirection.Ascending));
            }
        }
    }
}
