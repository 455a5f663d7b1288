/*
 * Runs a generic WPF editing grid for one entity table. Entities are wrapped in view models inside
 * a ViewModelsCollection, which is shown through a filter list. The screen offers commands for
 * clipboard cut, copy and paste, delete, bulk column update, sorting, and Excel or CSV export and
 * import. IsInEditMode mirrors the collection's HasChanges flag, and every command except
 * UpdateColumnCommand is disabled while it is true. Export writes the rows to a temp file and
 * keeps its path in ExportFilePath, which Import can offer again; merged imports trigger a reload.
 * CanClose asks before pending edits are dropped, and Dispose clears the filters and detaches the
 * run-deletion handler added in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Vici.CoolStorage;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.Services.Clipboard;
using FenleZa.LabEQIP.Desktop.Services.IOServices;
using Microsoft.Win32;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using NLog;
using FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels;
namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels.EditScreen
{
    /// <summary>
    /// TEntityViewModel needs a parameterless constructor for the constraint, but paste also needs
    /// a public constructor that takes a TEntity, because it builds view models through Activator.
    /// </summary>
    public class EditScreenViewModel<TEntityViewModel, TEntity> : ScreenViewModelBase, IDisposable
        where TEntityViewModel : EntityViewModelBase<TEntity>, new()
        where TEntity : EntityBase<TEntity>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Import passes this predicate and _setDefaults to MergeService, the same ones the
        /// collection was built with. Both are null when the one-argument constructor is used.
        /// </summary>
        private readonly Func<TEntity, bool> _wherePredicate;
        private readonly Action<TEntity> _setDefaults;
        private readonly IClipboardManager _clipboardManager;
        /// <summary>
        /// Only GetImportFilePath assigns this field, and it replaces it on each import.
        /// </summary>
        private FileDialog _dlg;
        private bool _isInEditMode;
        /// <summary>
        /// Holds the exact delegate so Dispose can unsubscribe it. It stays null for entity types
        /// other than results and summaries.
        /// </summary>
        private CSObjectEventHandler<OptimizationRun> _runDeleted;

        public EditScreenConfig Config { get; private set; }
        /// <summary>
        /// Export sets this to the temp file it writes, and Import replaces it with the errors file
        /// path when there is one. GetImportFilePath offers whatever it holds as the file to
        /// import.
        /// </summary>
        public string ExportFilePath { get; set; }
        public ViewModelsCollection<TEntityViewModel, TEntity> EntityViewModels { get; private set; }
        public FiltersListViewModel<TEntityViewModel, TEntity> FiltersListViewModel { get; private set; }
        public string[] ColumnNames { get; set; }
        /// <summary>
        /// Holds a column binding property name. Sorting and UpdateColumn match it against
        /// Config.Columns[i].BindingProperty.Name.
        /// </summary>
        public string SelectedColumn { get; set; }
        /// <summary>
        /// Cut and copy filter these with OfType, but Cut's removal loop and Delete cast each
        /// element, so any element that is not a TEntityViewModel throws there and is caught.
        /// </summary>
        public object[] SelectedRows { get; set; }

        #region commands

        public ICommand CutRowCommand { get; private set; }
        public ICommand CopyRowCommand { get; private set; }
        public ICommand PasteRowCommand { get; private set; }
        public ICommand DeleteRowCommand { get; private set; }
        public ICommand UpdateColumnCommand { get; private set; }
        public ICommand SortAscCommand { get; private set; }
        public ICommand SortDescCommand { get; private set; }
        public ICommand ExcelExportCommand { get; private set; }
        public ICommand ExcelImportCommand { get; private set; }
        public ICommand CSVExportCommand { get; private set; }
        public ICommand CSVImportCommand { get; private set; }

        #endregion
        /// <summary>
        /// Delegates with no predicate and no defaults.
        /// </summary>
        public EditScreenViewModel(EditScreenConfig config) : this(config, null /*wherePredicate*/, null /*setDefaults*/) { }

        public EditScreenViewModel(EditScreenConfig config, Func<TEntity, bool> wherePredicate, Action<TEntity> setDefaults)
        {
            _wherePredicate = wherePredicate;
            _setDefaults = setDefaults;

            Config = config;
            EntityViewModels = new ViewModelsCollection<TEntityViewModel, TEntity>(wherePredicate, setDefaults);

            // Keeps IsInEditMode in step with unsaved changes, and most CanExecute checks depend
            // on that flag.
            EntityViewModels.PropertyChanged += EntityViewModels_PropertyChanged;

            // Shares the same collection, so UpdateColumn can read the filtered rows from
            // FilterManager.View.
            FiltersListViewModel = new FiltersListViewModel<TEntityViewModel, TEntity>(EntityViewModels, config.TableName);
            Title = Config.WindowTitle;
            TitleBrush = new SolidColorBrush(Config.TitleColor);

            // Resolved from SimpleIoc, so an IClipboardManager must be registered before any edit
            // screen is built.
            _clipboardManager = SimpleIoc.Default.GetInstance<IClipboardManager>();

            // Cut removes rows, so it needs delete permission as well as a non-empty selection.
            CutRowCommand = new RelayCommand(CutRowCommandHandler,
                () => Config.CanDeleteRows && !Config.IsReadOnly && !IsInEditMode && SelectedRows != null && SelectedRows.Any()
            );
            CopyRowCommand = new RelayCommand(CopyRowCommandHandler,
                () => !IsInEditMode && SelectedRows != null && SelectedRows.Any()
            );
            // Paste ignores the selection, because pasted rows are appended and not placed
            // relative to selected ones.
            PasteRowCommand = new RelayCommand(PasteRowCommandHandler,
                () => Config.CanAddRows && !Config.IsReadOnly && !IsInEditMode && Config.IsPasteEnabled
            );
            DeleteRowCommand = new RelayCommand(DeleteRowCommandHandler,
                () => Config.CanDeleteRows && !Config.IsReadOnly && !IsInEditMode && SelectedRows != null && SelectedRows.Any()
            );
            // Does not check IsInEditMode. It is enabled only when the selected column exists in
            // Config.Columns and that column is not read-only.
            UpdateColumnCommand = new RelayCommand(UpdateColumnCommandHandler,
                () => !Config.IsReadOnly && !string.IsNullOrEmpty(SelectedColumn) && Config.IsUpdateColumnEnabled && Config.Columns.Any(c => c.BindingProperty.Name == SelectedColumn && !c.IsReadOnly)
            );
            SortAscCommand = new RelayCommand(SortAscCommandHandler,
                () => !IsInEditMode
            );
            SortDescCommand = new RelayCommand(SortDescCommandHandler,
                () => !IsInEditMode
            );
            // Exports only read data, so they stay available on read-only screens.
            ExcelExportCommand = new RelayCommand(ExcelExportCommandHandler,
                () => !IsInEditMode
            );
            // Imports write into the table, so they also need a writable screen and
            // Config.IsImportEnabled.
            ExcelImportCommand = new RelayCommand(ExcelImportCommandHandler,
                () => !Config.IsReadOnly && !IsInEditMode && Config.IsImportEnabled
            );
            CSVExportCommand = new RelayCommand(CSVExportCommandHandler,
                () => !IsInEditMode
            );
            CSVImportCommand = new RelayCommand(CSVImportCommandHandler,
                () => !Config.IsReadOnly && !IsInEditMode && Config.IsImportEnabled
            );

            // Result and summary rows depend on optimization runs. When any run is deleted
            // elsewhere, this grid reloads so it does not keep showing rows that belong to the
            // removed run, until Dispose unsubscribes it.
            if (typeof(TEntity) == typeof(OptimizationResult) || typeof(TEntity) == typeof(OptimizationSummary))
                CSObject<OptimizationRun>.AnyObjectDeleted += _runDeleted = delegate
                {
                    EntityViewModels.Reload();
                };
        }

        private void EntityViewModels_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only HasChanges matters here; all other property notifications from the collection
            // are ignored.
            if (e.PropertyName == "HasChanges")
            {
                IsInEditMode = EntityViewModels.HasChanges;
            }
        }

        public bool IsInEditMode
        {
            get { return _isInEditMode; }
            set
            {
                // Raises the notification even when the value does not change.
                _isInEditMode = value;
                RaisePropertyChanged("IsInEditMode");
            }
        }

        #region cut, copy, paste, delete

        private void CutRowCommandHandler()
        {
            try
            {
                // The clipboard is filled before any row is removed, so a failure in SetEntities
                // leaves the grid untouched. As with the other clipboard handlers, errors are
                // shown and logged, not rethrown.
                _clipboardManager.SetEntities(SelectedRows
                    .OfType<TEntityViewModel>()
                    .Select(vm => vm.Model)
                    .ToArray()
                );

                foreach (TEntityViewModel item in SelectedRows)
                    EntityViewModels.Remove(item);
            }
            catch (Exception ex)
            {
                MessageBox.Show(UIHelper.GetActiveWindow(), string.Format(StringResources.Edit_CuttingErrorMessage, ex.Message), StringResources.Edit_CuttingError);
                Logger.Error(ex, StringResources.Edit_CuttingError);
            }
        }

        private void CopyRowCommandHandler()
        {
            try
            {
                _clipboardManager.SetEntities(SelectedRows
                    .OfType<TEntityViewModel>()
                    .Select(vm => vm.Model)
                    .ToArray()
                );
            }
            catch (Exception ex)
            {
                MessageBox.Show(UIHelper.GetActiveWindow(), string.Format(StringResources.Edit_CopyingErrorMessage, ex.Message), StringResources.Edit_CopyingError);
                Logger.Error(ex, StringResources.Edit_CopyingError);
            }
        }

        private void PasteRowCommandHandler()
        {
            try
            {
                // Select is lazy, so view models are built only when AddRange enumerates them. A
                // constructor failure therefore surfaces inside AddRange and reaches the catch
                // below.
                IEnumerable<TEntityViewModel> items = _clipboardManager.GetEntities<TEntity>()
                    .Select(entity => (TEntityViewModel)Activator.CreateInstance(typeof(TEntityViewModel), entity));

                EntityViewModels.AddRange(items);
            }
            catch (Exception ex)
            {
                MessageBox.Show(UIHelper.GetActiveWindow(), string.Format(StringResources.Edit_PastingErrorMessage, ex.Message), StringResources.Edit_PastingError);
                Logger.Error(ex, StringResources.Edit_PastingError);
            }
        }

        private void DeleteRowCommandHandler()
        {
            try
            {
                // The prompt includes the number of selected rows. Any answer other than Yes
                // leaves the rows in place.
                MessageBoxResult res = MessageBox.Show(UIHelper.GetActiveWindow(), string.Format(StringResources.Edit_DeletingQst, SelectedRows.Length),
                    StringResources.Edit_DeletingConfirm, MessageBoxButton.YesNo);

                if (res == MessageBoxResult.Yes)
                {
                    EntityViewModels.Remove(SelectedRows.Cast<TEntityViewModel>());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(UIHelper.GetActiveWindow(), string.Format(StringResources.Edit_DeletingErrorMessage, ex.Message), StringResources.Edit_DeletingError);
                Logger.Error(ex, StringResources.Edit_DeletingError);
            }
        }

        #endregion

        private void UpdateColumnCommandHandler()
        {
            // Repeats the CanExecute check so the handler is also safe when invoked directly.
            if (string.IsNullOrEmpty(SelectedColumn))
            {
                MessageBox.Show(UIHelper.GetActiveWindow(), StringResources.Edit_UpdatingNoColumnMessage, StringResources.Edit_UpdatingNoColumn);
            }
            else
            {
                // The update screen gets only the rows that pass the current filters, the matching
                // column definition, and the total row count. First cannot fail here while
                // CanExecute holds, because it requires a matching column.
                SimpleIoc.Default.GetInstance<IWindowsManager>()
                    .ShowScreen<UpdateColumnScreenViewModel<TEntityViewModel, TEntity>>(
                        FiltersListViewModel.FilterManager.View.OfType<TEntityViewModel>().ToList(),
                        Config.Columns.First(c => c.BindingProperty.Name == SelectedColumn),
                        EntityViewModels.Count
                    );
            }
        }

        private void SortAscCommandHandler()
        {
            SortCurrentColumn(ListSortDirection.Ascending);
        }

        private void SortDescCommandHandler()
        {
            SortCurrentColumn(ListSortDirection.Descending);
        }

        private void SortCurrentColumn(ListSortDirection direction)
        {
            // Sorts the default view that WPF shares with controls bound straight to the
            // collection. Clearing first means only the latest column stays sorted.
            ICollectionView source = CollectionViewSource.GetDefaultView(EntityViewModels);
            string propertyName = SelectedColumn;

            // With no selected column, nothing changes.
            if (source != null && propertyName != null)
            {
                source.SortDescriptions.Clear();
                source.SortDescriptions.Add(new SortDescription(propertyName, direction));
            }
        }

        #region export, import

        /// <summary>
        /// Offers the last exported or error file first. If the user declines, or no path is
        /// stored, it opens a file dialog rooted in the temp folder. An empty string means the
        /// dialog was cancelled.
        /// </summary>
        private string GetImportFilePath(string fileFilter)
        {
            string fileName = string.Empty;

            if (!string.IsNullOrEmpty(ExportFilePath)) //last export
            {
                MessageBoxResult res = MessageBox.Show(UIHelper.GetActiveWindow(), StringResources.Edit_ImportLastFileQst, StringResources.Edit_ImportService, MessageBoxButton.YesNo);

                if (res == MessageBoxResult.Yes)
                {
                    fileName = ExportFilePath;
                }
            }

            if (string.IsNullOrEmpty(fileName))
            {
                _dlg = new OpenFileDialog { Filter = fileFilter, InitialDirectory = Path.GetTempPath() };
                bool? result = _dlg.ShowDialog();
                if (result == true)
                {
                    fileName = _dlg.FileName;
                }
            }

            return fileName;
        }

        private void Import(IFileImport<TEntity> fileImport)
        {
            // Returns quietly when no file was chosen.
            string fileName = GetImportFilePath(fileImport.FileFilter);

            if (!string.IsNullOrEmpty(fileName))
            {
                string message = string.Empty;

                try
                {
                    // Only columns listed in Config.Columns are passed to the reader.
                    IEnumerable<TEntity> items = fileImport.Import(fileName, Config.Columns);

                    if (items != null)
                    {
                        var mergeService = new MergeService<TEntity>(_wherePredicate, _setDefaults);
                        // Only writable columns are merged, so read-only values in the file never
                        // reach stored entities.
                        bool isMerged = mergeService.DoMerge(items, Config.Columns.Where(c => !c.IsReadOnly).Select(c => c.BindingProperty.Name));

                        // A failed merge returns here, before any message and before the errors
                        // file is handled.
                        if (!isMerged) return;

                        // Reloads so the grid shows the merged data instead of the rows held
                        // before the import.
                        EntityViewModels.Reload();

                        message = StringResources.Edit_ImportSuccessful;
                    }
                    else
                    {
                        // A null result from the reader is reported as a wrong file format, not as
                        // an exception.
                        message = StringResources.Edit_ImportIncorrectFormat;
                    }
                }
                catch (Exception ex)
                {
                    message = string.Format(StringResources.Edit_ImportErrorMessage, ex.Message);
                    Logger.Error(ex, StringResources.Edit_ImportErrorMessage);
                }

                // Shown for success, wrong format and exceptions alike.
                MessageBox.Show(UIHelper.GetActiveWindow(), message, StringResources.Edit_ImportService);

                if (!string.IsNullOrEmpty(fileImport.ErrorsFilePath))
                {
                    // Storing the errors file here means the next import offers that file instead
                    // of the last export.
                    ExportFilePath = fileImport.ErrorsFilePath;
                    fileImport.OpenErrors();
                }
            }
        }

        private void Export(IFileExport fileExport)
        {
            // A random file name, which creates no file, gives a unique suffix per export, so that
            // repeated exports of the same table do not overwrite each other.
            var file = string.Format("{0}_{1}",
                Config.TableName, Path.ChangeExtension(Path.GetRandomFileName(), ".tmp")
            );

            // A worked example: with TableName "Orders" and a random name like "a1b2c3d4.tmp", the
            // path becomes "<temp folder>\Orders_a1b2c3d4" followed by the export extension in
            // place of ".tmp". This path is kept so that a later import can offer to reopen the
            // last exported file.
            ExportFilePath = Path.Combine(Path.GetTempPath(), file).Replace(".tmp", fileExport.FileExtension);

            // Enumerates EntityViewModels itself, whereas UpdateColumn uses the filtered
            // FilterManager.View. The column order and table name come from Config.
            fileExport.Export(ExportFilePath, EntityViewModels.Select(vm => vm.Model), Config.Columns, Config.TableName);
        }

        /// <summary>
        /// Each file handler runs inside the wait-cursor scope. Import catches its own errors, but
        /// any Export exception propagates to the caller after the cursor is restored.
        /// </summary>
        private void ExcelExportCommandHandler()
        {
            ExecuteInCursorScope(() =>
            {
                Export(new ExcelExport());
            });
        }

        private void ExcelImportCommandHandler()
        {
            ExecuteInCursorScope(() =>
            {
                Import(new ExcelImport<TEntity>());
            });
        }

        private void CSVExportCommandHandler()
        {
            ExecuteInCursorScope(() =>
            {
                Export(new CsvExport());
            });
        }

        private void CSVImportCommandHandler()
        {
            ExecuteInCursorScope(() =>
            {
                Import(new CsvImport<TEntity>());
            });
        }

        #endregion

        /// <summary>
        /// The finally block restores the arrow cursor even when the action throws.
        /// </summary>
        private static void  ExecuteInCursorScope(Action action)
        {
            Mouse.SetCursor(Cursors.Wait);

            try
            {
                action();
            }
            finally
            {
                Mouse.SetCursor(Cursors.Arrow);
            }
        }

        /// <summary>
        /// This getter shows a dialog. When nothing is being edited, it returns true without
        /// asking.
        /// </summary>
        public override bool CanClose
        {
            get
            {
                if (IsInEditMode)
                {
                    // Answering No keeps the screen open with its pending edits intact.
                    MessageBoxResult result = MessageBox.Show(StringResources.Edit_UnsavedChanges, StringResources.Edit_UnsavedChangesTitle, MessageBoxButton.YesNo);
                    if (result == MessageBoxResult.No)
                        return false;

                    // Yes discards the pending change on the default view. It cancels an
                    // unfinished new row if one is being added, and otherwise cancels the current
                    // edit.
                    var view = CollectionViewSource.GetDefaultView(EntityViewModels) as IEditableCollectionView;

                    if (view != null)
                    {
                        if (view.IsAddingNew)
                        {
                            view.CancelNew();
                        }
                        else
                        {
                            view.CancelEdit();
                        }
                    }
                }

                return true;
            }
        }

        public void Dispose()
        {
            // Resets any active filters through the filter list's own command, passing no
            // parameter.
            FiltersListViewModel.ClearFilterCommand.Execute(null);
            // Uses the stored delegate so the static event no longer holds this screen after
            // disposal.
            CSObject<OptimizationRun>.AnyObjectDeleted -= _runDeleted;
        }
    }
}
