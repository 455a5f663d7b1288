/*
 * Presents the rows of one entity type as a bindable list of view models whose changes write
 * through to the database. Reload reads every row, keeps those passing the optional predicate, and
 * wraps each in a view model built with the entity as its constructor argument. It also listens to
 * each view model's Updated and PropertyChanged events. Adding or inserting saves the entity
 * first, and an item's Updated event saves it again. Removing deletes the row inside a transaction
 * before the item leaves the list. Each change raises Count and Item[] property notices and a
 * collection change for bound controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels;
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.ViewModel
{
    public class ViewModelsCollection<TEntityViewModel, TEntity> : IList<TEntityViewModel>, IList, INotifyCollectionChanged, INotifyPropertyChanged
        where TEntityViewModel : EntityViewModelBase<TEntity>, new()
        where TEntity : EntityBase<TEntity>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private List<TEntityViewModel> _items;
        /// <summary>
        /// Null means no filtering: every row of TEntity is loaded and, on Clear, deleted.
        /// </summary>
        private readonly Func<TEntity, bool> _wherePredicate;
        /// <summary>
        /// Runs on every save through AddOrUpdateModel, for new and existing entities alike, before
        /// any other check.
        /// </summary>
        private readonly Action<TEntity> _setDefaults;

        public event PropertyChangedEventHandler PropertyChanged;
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private readonly object _syncRoot = new object();

        /// <summary>
        /// With no predicate and no defaults, the collection holds every row of the table.
        /// </summary>
        public ViewModelsCollection()
        {
            Reload();
        }

        public ViewModelsCollection(Func<TEntity, bool> wherePredicate = null, Action<TEntity> setDefaults = null)
        {
            _wherePredicate = wherePredicate;
            _setDefaults = setDefaults;
            Reload();
        }

        public void Reload()
        {
            // Detaching handlers first stops the old view models from saving or raising HasChanges
            // through this collection after they are dropped.
            Unsubscribe();
            // The query is lazy; the predicate runs while Subscribe enumerates the rows.
            var dbList = CSObject<TEntity, int>.List().Where(m => _wherePredicate == null || _wherePredicate(m));

            Subscribe(dbList);
            // A Reset event is built with a null item, which NotifyCollectionChangedEventArgs
            // requires for that action.
            RaiseEvents(NotifyCollectionChangedAction.Reset, null);
        }

        private void Subscribe(IEnumerable<TEntity> models)
        {
            _items = new List<TEntityViewModel>();
            foreach (var model in models)
            {
                // TEntityViewModel must have a public constructor taking the entity; the new()
                // constraint does not ensure it, and Activator throws MissingMethodException
                // without one.
                var viewModel = (TEntityViewModel)Activator.CreateInstance(typeof(TEntityViewModel), new object[] { model });
                SubscribeToViewModel(viewModel);
                _items.Add(viewModel);
            }
        }

        private void Unsubscribe()
        {
            // The first Reload, from a constructor, finds no list yet.
            if (_items == null) return;

            foreach (var viewModel in _items)
                UnsubscribeFromViewModel(viewModel);

            _items.Clear();
        }

        private void SubscribeToViewModel(TEntityViewModel viewModel)
        {
            viewModel.Updated += Item_Updated;
            viewModel.PropertyChanged += Item_PropertyChanged;
        }

        private void UnsubscribeFromViewModel(TEntityViewModel viewModel)
        {
            viewModel.Updated -= Item_Updated;
            viewModel.PropertyChanged -= Item_PropertyChanged;
        }

        private void Item_Updated(object sender, EventArgs eventArgs)
        {
            AddOrUpdateModel(((TEntityViewModel)sender).Model);
        }

        void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only HasChanges is forwarded, raised on this collection, so bindings to its
            // HasChanges re-read the Any over all items.
            if (e.PropertyName == "HasChanges")
            {
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("HasChanges"));
            }
        }

        public bool HasChanges
        {
            get
            {
                return _items.Any(e => e.HasChanges);
            }
        }

        private void RaiseEvents(NotifyCollectionChangedAction action, TEntityViewModel item)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Count"));
                // Item[] is the name that tells WPF bindings that indexer values changed.
                PropertyChanged(this, new PropertyChangedEventArgs("Item[]"));
            }

            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, item));
            }
        }
        private void AddOrUpdateModel(TEntity model)
        {
            try
            {
                // Defaults are applied before the new-entity checks, so they can supply the values
                // those checks and IsValid look at.
                if (_setDefaults != null) _setDefaults(model);

                // An Id of 0 marks an entity with no row yet; only then is a site's code made
                // unique, e.g. a new site coded 'Alpha' when 'Alpha' exists is saved as 'Alpha
                // (2)'.
                if (model.Id == 0)
                {
                    if (typeof(TEntity) == typeof(Site))
                    {
                        var site = model as Site;
                        // A new site with no code is left unsaved without any message.
                        if (string.IsNullOrEmpty(site.Code))
                            return;

                        site.Code = GetUniqueName(site.Code);
                    }
                }

                var tsi = model as TestSitesInfo;
                if (tsi != null)
                {
                    // Equipment references with Id 0 point at rows that were never saved, so they
                    // are cleared rather than saved with the test site.
                    if (tsi.SecondaryEquip != null && tsi.SecondaryEquip.Id == 0) tsi.SecondaryEquip = null;
                    if (tsi.TertiaryEquip != null && tsi.TertiaryEquip.Id == 0) tsi.TertiaryEquip = null;
                }

                // An invalid entity is skipped silently; callers such as Add still put its view
                // model in the list.
                if (!model.IsValid) return;
                model.Save();
            }
            catch (Exception ex)
            {
                string message = string.Format(StringResources.DB_UpdatingErrorMessage, ex.Message);
                MessageBox.Show(UIHelper.GetActiveWindow(), message, StringResources.DB_UpdatingError);
                Logger.Error(ex, message);
            }
        }

        /// <summary>
        /// Adds " (2)", " (3)" and so on until no row matches. For example, if "Alpha" and "Alpha
        /// (2)" exist, the result is "Alpha (3)". Each attempt is one database lookup, and the
        /// lookup matches on the Code column, since only a new site's code is made unique.
        /// </summary>
        private string GetUniqueName(string original)
        {
            var counter = 1;
            var addition = string.Empty;

            while (true)
            {
                var existing = CSObject<TEntity>.ReadFirst("Code = @Code", "@Code", original + addition);
                if (existing == null) return original + addition;
                counter++;
                addition = string.Format(" ({0})", counter);
            }
        }
        private bool DeleteModel(TEntity model)
        {
            using (var context = new CSTransaction(IsolationLevel.ReadCommitted))
            {
                try
                {
                    var run = model as OptimizationRun;

                    if (run != null)
                    {
                        // Map layers that point at the run are unlinked and saved, and the run's
                        // results, test site info, sites and summaries are deleted before the run
                        // itself, all in this transaction.
                        CSObject<OptimizationNetworkMapLayer, int>.List().Where(m => m.OptimizationRun != null && m.OptimizationRun.Equals(model)).ToList().ForEach(m =>
                                                                                                                                                                   {
                                                                                                                                                                       m.OptimizationRun = null;
                                                                                                                                                                       m.Save();
                                                                                                                                                                   });
                        run.Results.DeleteAll();
                        run.OptimizationTestSitesInfos.DeleteAll();
                        run.OptimizationSites.DeleteAll();
                        run.OptimizationSummaries.DeleteAll();
                    }

                    model.Delete();
                    context.Commit();

                    return true;
                }
                catch (Exception ex)
                {
                    // On failure everything in this transaction is rolled back, the user is told
                    // which entity type failed, and false lets callers leave their list unchanged.
                    context.Rollback();
                    string message = string.Format(StringResources.DB_DeletingErrorMessage, typeof(TEntity).Name);
                    MessageBox.Show(UIHelper.GetActiveWindow(), message, StringResources.DB_DeletingError);
                    Logger.Error(ex, message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Deletes only the rows that match the predicate, each as DeleteModel does, with a run's
        /// children and map layer links; one failure keeps every row.
        /// </summary>
        private void DeleteAllModels()
        {
            using (var context = new CSTransaction(IsolationLevel.ReadCommitted))
            {
                try
                {
                    // The rows are read into a list first, so deleting them does not change the
                    // sequence being walked.
                    foreach (var model in CSObject<TEntity, int>.List().ToList().Where(m => _wherePredicate == null || _wherePredicate(m)))
                    {
                        // DeleteModel has already shown its own message, so this path shows none.
                        if (!DeleteModel(model)) return;
                    }
                    context.Commit();
                }
                catch (Exception ex)
                {
                    context.Rollback();
                    MessageBox.Show(UIHelper.GetActiveWindow(), StringResources.DB_DeletingErrorsMessage, StringResources.DB_DeletingError);
                    Logger.Error(ex, StringResources.DB_DeletingErrorsMessage);
                }
            }
        }

        public IEnumerator<TEntityViewModel> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(TEntityViewModel item)
        {
            // The entity is saved before the item joins the list, and the item joins even if the
            // save was skipped or failed.
            AddOrUpdateModel(item.Model);
            SubscribeToViewModel(item);
            _items.Add(item);
            RaiseEvents(NotifyCollectionChangedAction.Add, item);
        }

        public int Add(object value)
        {
            var item = (TEntityViewModel)value;
            AddOrUpdateModel(item.Model);
            SubscribeToViewModel(item);
            // IList.Add returns the new index, which this overload passes back.
            var res = ((IList)_items).Add(value);
            RaiseEvents(NotifyCollectionChangedAction.Add, item);
            return res;
        }

        public void AddRange(IEnumerable<TEntityViewModel> items)
        {
            // Each item is saved and announced on its own, so listeners get one Add event per
            // item.
            foreach (var item in items)
                Add(item);
        }

        public void Insert(int index, TEntityViewModel item)
        {
            AddOrUpdateModel(item.Model);
            SubscribeToViewModel(item);
            _items.Insert(index, item);
            // The Add event carries the item but not the index it went to.
            RaiseEvents(NotifyCollectionChangedAction.Add, item);
        }

        public void Insert(int index, object value)
        {
            var item = (TEntityViewModel)value;
            AddOrUpdateModel(item.Model);
            SubscribeToViewModel(item);
            ((IList)_items).Insert(index, value);
            RaiseEvents(NotifyCollectionChangedAction.Add, item);
        }

        public bool Contains(TEntityViewModel item)
        {
            return _items.Contains(item);
        }

        public bool Contains(object value)
        {
            // Covariance lets the list be searched as objects with default equality, so a value of
            // another type yields false instead of throwing.
            return ((IEnumerable<object>)_items).Contains(value);
        }

        public int IndexOf(TEntityViewModel item)
        {
            return _items.IndexOf(item);
        }

        public int IndexOf(object value)
        {
            return ((IList)_items).IndexOf(value);
        }

        public void Clear()
        {
            // Reload reads back whatever rows survived, so after a failed delete the list shows
            // them again; a second Reset follows Reload's own.
            DeleteAllModels();
            Reload();
            RaiseEvents(NotifyCollectionChangedAction.Reset, null);
        }

        public void Remove(object value)
        {
            var item = (TEntityViewModel)value;
            // The row is deleted first; if that fails, the item stays in the list and stays
            // subscribed.
            if (!DeleteModel(item.Model)) return;
            UnsubscribeFromViewModel(item);
            ((IList)_items).Remove(value);
            RaiseEvents(NotifyCollectionChangedAction.Remove, item);
        }

        public bool Remove(TEntityViewModel item)
        {
            if (!DeleteModel(item.Model)) return false;
            UnsubscribeFromViewModel(item);
            var res = _items.Remove(item);
            RaiseEvents(NotifyCollectionChangedAction.Remove, item);
            return res;
        }

        /// <summary>
        /// Removal runs inside an outer transaction and commits only if every item was deleted.
        /// Otherwise the list is loaded again, so the items already removed come back with their rows.
        /// </summary>
        public bool Remove(IEnumerable<TEntityViewModel> items)
        {
            var res = true;
            using (var context = new CSTransaction(IsolationLevel.ReadCommitted))
            {
                try
                {
                    foreach (var item in items)
                        res &= Remove(item);

                    if (res)
                        context.Commit();
                }
                catch (Exception ex)
                {
                    context.Rollback();
                    throw new Exception(string.Format(StringResources.DB_DeletingErrorMessage, ex.Message), ex);
                }
            }
            if (!res) Reload();
            return res;
        }

        public void RemoveAt(int index)
        {
            // -1, as IndexOf returns for a missing item, is ignored.
            if (index == -1) return;
            var item = _items[index];
            if (!DeleteModel(item.Model)) return;
            UnsubscribeFromViewModel(item);
            _items.RemoveAt(index);
            RaiseEvents(NotifyCollectionChangedAction.Remove, item);
        }

        public void CopyTo(TEntityViewModel[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection)_items).CopyTo(array, index);
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public object SyncRoot
        {
            // Returned for ICollection, but nothing in this class locks it.
            get { return _syncRoot; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool IsFixedSize
        {
            get { return false; }
        }

        object IList.this[int index]
        {
            get { return _items[index]; }
            // Setting by index replaces the item there: its row is deleted and the value saved in
            // its place. If the row cannot be deleted, nothing changes.
            set { if (Remove(_items[index])) Insert(index, value); }
        }

        public TEntityViewModel this[int index]
        {
            get
            {
                return _items[index];
            }
            // Same replace-by-delete as the IList indexer above.
            set { if (Remove(_items[index])) Insert(index, value); }
        }
    }
}
