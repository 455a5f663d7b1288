/*
 * Manages the saved column filters of one table for a list view. It loads the filters stored for
 * that table, keeps an unfiltered entry first in the list, and applies the selected filter's
 * columns to a FilterManager over the items. Edits made through FiltersDictionary are applied at
 * once and recorded in the selected filter's Columns. They reach the database only through Save or
 * Save As, and switching the selection discards them by restoring the old filter from its model.
 * Save, Save As and Delete ask the user through dialogs, then persist through Update, Add and
 * Delete.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.Services.Filter;
using FenleZa.LabEQIP.Desktop.View.Windows;
using FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels;
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.ViewModel
{
    public class FiltersListViewModel<TEntityViewModel, TEntity> : ViewModelBase
        where TEntityViewModel : EntityViewModelBase<TEntity>, new()
        where TEntity : EntityBase<TEntity>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly string _tableName;
        private FilterViewModel _selectedFilter;
        /// <summary>
        /// The first entry of Filters and the selection at start and after Clear or Delete; it is
        /// never saved, overwritten or deleted here.
        /// </summary>
        private readonly UnfilteredFilterViewModel _unfilteredFilter;
        public FilterManager<TEntityViewModel> FilterManager { get; private set; }
        public ICommand SaveFilterCommand { get; private set; }
        public ICommand SaveAsFilterCommand { get; private set; }
        public ICommand DeleteFilterCommand { get; private set; }
        public ICommand ClearFilterCommand { get; private set; }

        public ObservableCollection<FilterViewModel> Filters { get; private set; }
        public FiltersCollection FiltersDictionary { get; private set; }
        public FiltersListViewModel(IEnumerable<TEntityViewModel> itemsSource, string tableName)
        {
            _tableName = tableName;
            SaveFilterCommand = new RelayCommand(SaveFilterCommandHandler);
            SaveAsFilterCommand = new RelayCommand(SaveAsFilterCommandHandler);
            DeleteFilterCommand = new RelayCommand(DeleteFilterCommandHandler);
            ClearFilterCommand = new RelayCommand(ClearFilterCommandHandler);
            FiltersDictionary = new FiltersCollection();
            // Only single-column edits arrive through this event; Initialize raises a different
            // one, so loading a filter does not replay each column through OnFilterValueChanged.
            FiltersDictionary.FilterValueChanged += OnFilterValueChanged;
            FilterManager = new FilterManager<TEntityViewModel>(itemsSource, false);
            _unfilteredFilter = new UnfilteredFilterViewModel();
            Filters = new ObservableCollection<FilterViewModel> { _unfilteredFilter };

            // Only filters stored for this table are loaded, each after the unfiltered entry, in
            // the order the query returns them.
            CSObject<Filter, int>.List("TableName = @TableName", "@TableName", _tableName).ForEach(f =>
                                                                                              {
                                                                                                  var vm = new FilterViewModel();
                                                                                                  vm.Model = f;
                                                                                                  Filters.Add(vm);
                                                                                              });
            // The backing field is set directly so the setter's restore and reapply steps do not
            // run during construction.
            _selectedFilter = _unfilteredFilter;
        }

        private void OnFilterValueChanged(string column, string filterString)
        {
            // The filter is applied first, then recorded in the selected filter's working columns,
            // adding the column if the filter had none; the stored model is untouched until a
            // save.
            FilterManager.ApplyFilter(column, filterString);
            _selectedFilter.Columns[column] = filterString;
        }

        public FilterViewModel SelectedFilter
        {
            get { return _selectedFilter; }
            set
            {
                // Discards unsaved edits of the filter being left by reloading its columns from
                // its model, so coming back to it shows the stored version.
                _selectedFilter.RestoreOriginalColumnsFromModel();
                _selectedFilter = value;
                RaisePropertyChanged(() => SelectedFilter);

                // FiltersDictionary gets its own copy of the new columns, then FilterManager
                // applies them all at once rather than column by column.
                FiltersDictionary.Initialize(_selectedFilter.Columns);
                FilterManager.ApplyFilter(_selectedFilter.Columns);
            }
        }

        private void SaveFilterCommandHandler()
        {
            // The unfiltered entry cannot be overwritten, so saving it becomes Save As.
            if (SelectedFilter == _unfilteredFilter)
            {
                SaveAsFilterCommandHandler();
            }
            else
            {
                string message = string.Format(StringResources.Filter_SaveQst, SelectedFilter.Name);
                MessageBoxResult reply = MessageBox.Show(UIHelper.GetActiveWindow(), message,
                                                         StringResources.Filter_SaveConfirm, MessageBoxButton.YesNo);

                if (reply == MessageBoxResult.Yes)
                {
                    Update(SelectedFilter);
                }
            }
        }

        private void SaveAsFilterCommandHandler()
        {
            string newFilterName = AskUserAboutNewFilterName();
            if (string.IsNullOrWhiteSpace(newFilterName)) return;

            var filter = CSObject<Filter>.New();
            filter.TableName = _tableName;
            filter.Name = newFilterName;

            // Copies the working columns, unsaved edits included, so the new filter captures what
            // the view currently shows.
            foreach (var col in SelectedFilter.Columns)
            {
                var fc = CSObject<FilterColumn>.New();
                fc.Column = col.Key;
                fc.ColumnFilter = col.Value;
                filter.Columns.Add(fc);
            }
            var vm = new FilterViewModel();
            vm.Model = filter;
            Add(vm);
            // Selecting the new filter restores the previous one from its model, so its unsaved
            // edits now live only in the new filter.
            SelectedFilter = vm;
        }

        private string AskUserAboutNewFilterName()
        {
            // The dialog opens with this default name and, after a clash, with the rejected name,
            // so the user can edit it.
            string newFilterName = StringResources.Untitled;

            while (true)
            {
                var dialog = new InputDialog(StringResources.Filter_SaveConfirm,
                                             StringResources.Filter_EnterNewName,
                                             newFilterName) { Owner = Application.Current.MainWindow };
                // This assignment replaces the owner set in the initializer, so the dialog is
                // centered on the active window.
                dialog.Owner = UIHelper.GetActiveWindow();
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                var dialogResult = dialog.ShowDialog();

                // Only an explicit false cancels here; the caller also stops on an empty or blank
                // answer.
                if (dialogResult == false)
                {
                    return null;
                }

                newFilterName = dialog.Answer;

                // Names are compared with ==, so the match is exact and case-sensitive: an
                // existing 'Alpha' blocks 'Alpha' but not 'alpha'.
                if (Filters.Any(f => f.TableName == _tableName && f.Name == newFilterName))
                {
                    MessageBox.Show(UIHelper.GetActiveWindow(), StringResources.Filter_FilterExists, StringResources.Filter_SaveConfirm, MessageBoxButton.OK);
                    continue;
                }
                break;
            }

            return newFilterName;
        }

        private void DeleteFilterCommandHandler()
        {
            // The unfiltered entry has no stored row to delete.
            if (SelectedFilter == _unfilteredFilter)
                return;

            string message = string.Format(StringResources.Filter_DeleteQst, SelectedFilter.Name);
            MessageBoxResult reply = MessageBox.Show(UIHelper.GetActiveWindow(), message,
                                                     StringResources.Filter_DeleteConfirm, MessageBoxButton.YesNo);

            if (reply == MessageBoxResult.Yes)
            {
                Delete(SelectedFilter);
            }
        }

        private void ClearFilterCommandHandler()
        {
            SelectedFilter = _unfilteredFilter;
        }

        internal void Update(FilterViewModel filter)
        {
            try
            {
                // The model's columns are replaced before saving; if the save throws, the model
                // keeps the new columns in memory while the error is logged and shown.
                filter.ApplyChangesToModel();
                filter.Model.Save();
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex, StringResources.Filter_UpdateException);
                MessageBox.Show(UIHelper.GetActiveWindow(), StringResources.Filter_UpdateException, StringResources.Filter_SaveConfirm);
            }
        }

        /// <summary>
        /// The filter is added to the list even if saving it failed. The failure is logged and shown.
        /// </summary>
        internal void Add(FilterViewModel filter)
        {
            try
            {
                filter.Model.Save();
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex, StringResources.Filter_AddException);
                MessageBox.Show(UIHelper.GetActiveWindow(), StringResources.Filter_AddException, StringResources.Filter_SaveConfirm);
            }
            Filters.Add(filter);
        }

        /// <summary>
        /// Columns are deleted before the filter that owns them. The selection moves to the
        /// unfiltered entry before removal, so the setter restores the deleted filter's columns
        /// instead of the list losing its selected item. A filter that fails to delete stays listed.
        /// </summary>
        internal void Delete(FilterViewModel filter)
        {
            try
            {
                filter.Model.Columns.DeleteAll();
                filter.Model.Delete();
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex, StringResources.Filter_DeleteException);
                MessageBox.Show(UIHelper.GetActiveWindow(), StringResources.Filter_DeleteException, StringResources.Filter_DeleteConfirm);
                return;
            }
            var filterSaved = SelectedFilter;
            SelectedFilter = _unfilteredFilter;
            Filters.Remove(filterSaved);
        }
    }
}
