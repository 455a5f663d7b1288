/*
 * Runs the application's main window: it sets the window size and a title built from the assembly
 * version, builds a three-group navigation tree whose leaves hold commands, and binds each command
 * to a handler. Most handlers ask the shared screen view-model manager to create a screen, which
 * then appears in the manager's ScreenViewModels collection, and the manager's creation event
 * moves SelectedScreenIndex to the new screen. Settings and optimization go through the windows
 * manager instead. The database commands back up the database and move data through Excel files,
 * and export, template and import share one remembered file path, so a file just written can be
 * offered again for import.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Common.Interfaces;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels;
using FenleZa.LabEQIP.Desktop.ViewModel.Menu;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels.EditScreen;

namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels
{
    /// <summary>
    /// The screen list and its order belong to the screen view-model manager; this class only
    /// tracks which index is selected and removes screens when they are closed.
    /// </summary>
    public class MainScreenViewModel : ScreenViewModelBase
    {
        private readonly IWindowsManager _windowsManager;

        private readonly IScreenViewModelManager _screenViewModelManager;
        private readonly IAppDataFolderManager _dataFolderManager;
        private readonly IDatabaseHelper _dbHelper;
        /// <summary>
        /// Path of the last Excel file written by export, by the template command or by a failed
        /// import; GetImportFilePath offers it for reuse, and it stays null until one of those
        /// handlers runs.
        /// </summary>
        private string _exportFilePath;
        /// <summary>
        /// Raised after a screen has been removed from ScreenViewModels, and only for screens whose
        /// CanClose was true.
        /// </summary>
        public event Action<ScreenViewModelBase> ScreenClosed;


        public ICommand OpenHelpCommand { get; private set; }
        public ICommand OpenSitesMapCommand { get; private set; }
        public ICommand OpenChartsCommand { get; private set; }
        public ICommand DatabaseBackupCommand { get; private set; }
        public ICommand DatabaseExcelExportCommand { get; private set; }
        public ICommand DatabaseTemplateExcelCommand { get; private set; }
        public ICommand DatabaseExcelImportCommand { get; private set; }
        public ICommand OptimizeCommand { get; private set; }
        public ICommand SettingsCommand { get; private set; }
        public ICommand CloseScreenCommand { get; private set; }
        /// <summary>
        /// Unlike the commands above, these have public setters, but each menu item keeps the
        /// command object it was given when MenuItems was built in the constructor, so replacing a
        /// command later does not change the menu.
        /// </summary>
        public ICommand OpenSitesCommand { get; set; }
        public ICommand OpenEqaTestResultsCommand { get; set; }
        public ICommand OpenEquipmentsCommand { get; set; }
        public ICommand OpenTestSitesInfoCommand { get; set; }
        public ICommand OpenFacilityTypeCommand { get; set; }
        public ICommand OpenFacilityLevelCommand { get; set; }
        public ICommand OpenTestTypeCommand { get; set; }
        public ICommand OpenCountryHrRequirementCommand { get; set; }
        public ICommand OpenReferralLinkageCommand { get; set; }
        public ICommand OpenTransitTimeOverrideCommand { get; set; }
        public ICommand OpenOptimizationRunsCommand { get; set; }
        public ICommand OpenOptimizationResultsCommand { get; set; }
        public ICommand OpenOptimizationTestSitesCommand { get; set; }
        public ICommand OpenOptimizationSummaryCommand { get; set; }
        public ICommand OpenPatientNumbersCommand { get; set; }

        

        /// <summary>
        /// Passes the manager's own collection straight through, so screens the manager creates
        /// show up here with no copying.
        /// </summary>
        public ObservableCollection<ScreenViewModelBase> ScreenViewModels { get { return _screenViewModelManager.ScreenViewModels; } }

        /// <summary>
        /// Plain auto-property with no change notification, so each place that sets it must call
        /// RaisePropertyChanged itself for the view to follow.
        /// </summary>
        public int SelectedScreenIndex { get; set; }

        public MainScreenViewModel()
        {
            Width = 800;
            Height = 600;
            MinWidth = 800;
            MinHeight = 600;
            IsMaximized = true;

            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            Title = String.Format("LabEQIP {0}.{1}", version.Major, version.Minor);

            // The commands must exist before MenuItems is built below, because each menu item
            // copies the command reference at construction and would otherwise keep null.
            OpenHelpCommand = new RelayCommand(OpenHelpCommandHandler);
            OpenSitesMapCommand = new RelayCommand(OpenSitesMapCommandHandler);
            OpenChartsCommand = new RelayCommand(OpenChartsCommandHandler);
            DatabaseBackupCommand = new RelayCommand(DatabaseBackupCommandHandler);
            DatabaseExcelExportCommand = new RelayCommand(DatabaseExcelExportCommandHandler);
            DatabaseTemplateExcelCommand = new RelayCommand(DatabaseTemplateExcelCommandHandler);
            DatabaseExcelImportCommand = new RelayCommand(DatabaseExcelImportCommandHandler);
            OptimizeCommand = new RelayCommand(OptimizeCommandHandler);
            SettingsCommand = new RelayCommand(SettingsCommandHandler);
            CloseScreenCommand = new ParameterizedRelayCommand<ScreenViewModelBase>(CloseScreenCommandHandler);
            OpenSitesCommand = new RelayCommand(OpenSitesCommandHandler);
            OpenEqaTestResultsCommand = new ParameterizedRelayCommand<TestType>(OpenEqaTestResultsCommandHandler);
            OpenEquipmentsCommand = new RelayCommand(OpenEquipmentsCommandHandler);
            OpenTestSitesInfoCommand = new RelayCommand(OpenTestSitesInfoCommandHandler);
            OpenFacilityTypeCommand = new RelayCommand(OpenFacilityTypeCommandHandler);
            OpenFacilityLevelCommand = new RelayCommand(OpenFacilityLevelCommandHandler);
            OpenTestTypeCommand = new RelayCommand(OpenTestTypeCommandHandler);
            OpenCountryHrRequirementCommand = new RelayCommand(OpenCountryHrRequirementCommandHandler);
            OpenReferralLinkageCommand = new RelayCommand(OpenReferralLinkageCommandHandler);
            OpenTransitTimeOverrideCommand = new RelayCommand(OpenTransitTimeOverrideCommandHandler);
            OpenOptimizationRunsCommand = new RelayCommand(OpenOptimizationRunsCommandHandler);
            OpenOptimizationResultsCommand = new RelayCommand(OpenOptimizationResultsCommandHandler);
            OpenOptimizationTestSitesCommand = new RelayCommand(OpenOptimizationTestSitesCommandHandler);
            OpenOptimizationSummaryCommand = new RelayCommand(OpenOptimizationSummaryCommandHandler);
            OpenPatientNumbersCommand = new RelayCommand(OpenPatientNumbersCommandHandler);

            // Each of these getters builds a new tree of item objects on every read, so they are
            // read once here and the result is kept in MenuItems.
            MenuItems = new List<TableNavigatorItemViewModel>()
                {
                    MasterData,
                    TestData,
                    OutputData
                };

            // Services come from the default SimpleIoc container and must be resolved before the
            // start page is created just below.
            _dbHelper = SimpleIoc.Default.GetInstance<IDatabaseHelper>();
            _windowsManager = SimpleIoc.Default.GetInstance<IWindowsManager>();
            _dataFolderManager = SimpleIoc.Default.GetInstance<IAppDataFolderManager>();
            _screenViewModelManager = SimpleIoc.Default.GetInstance<IScreenViewModelManager>();

            // The start page is created before the subscription on the next statement, so its
            // creation does not run ScreenViewModelCreated and SelectedScreenIndex keeps its
            // default of 0.
            _screenViewModelManager.CreateViewModel<StartPageViewModel>();

            _screenViewModelManager.ScreenViewModelCreated += ScreenViewModelCreated;
        }

        /// <summary>
        /// Receives the index of the screen the manager just created, so every newly opened screen
        /// becomes the selected one.
        /// </summary>
        private void ScreenViewModelCreated(int index)
        {
            SelectedScreenIndex = index;
            RaisePropertyChanged(() => SelectedScreenIndex);
        }

        /// <summary>
        /// Does nothing when the screen refuses to close; vm must not be null, because CanClose is
        /// read before any other check.
        /// </summary>
        private void CloseScreenCommandHandler(ScreenViewModelBase vm)
        {
            if (vm.CanClose)
            {
                // The selection moves to the first screen before removal. For example, with
                // screens [Start, Sites, Map] and Map selected at index 2, closing Map sets the
                // index to 0 and then removes Map.
                if (ScreenViewModels.IndexOf(vm) == SelectedScreenIndex)
                {
                    SelectedScreenIndex = 0;
                    RaisePropertyChanged(() => SelectedScreenIndex);
                }

                ScreenViewModels.Remove(vm);

                // Listeners are notified only after removal, so they see the collection without
                // the closed screen.
                if (ScreenClosed != null)
                    ScreenClosed(vm);
            }
        }

        private void OpenHelpCommandHandler()
        {
            // Process.Start with a bare file name opens it in whatever program the system
            // associates with that file type.
            Process.Start(_dataFolderManager.HelpFileName);
        }

        private void OpenSitesMapCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<MapScreenViewModel>();
        }

        private void OpenChartsCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<ChartsScreenViewModel>();
        }

        private void SettingsCommandHandler()
        {
            // Goes through the windows manager rather than the screen view-model manager, so this
            // screen is not added to ScreenViewModels by this class.
            _windowsManager.ShowScreen<SettingsScreenViewModel>();
        }

        private void OptimizeCommandHandler()
        {
            _windowsManager.ShowScreen<OptimizationScreenViewModel>();
        }

        private void OpenCountryHrRequirementCommandHandler()
        {
            // Each edit screen is typed by its row view model and its entity, and it takes its
            // layout from a shared configuration in Configs.
            _screenViewModelManager.CreateViewModel<EditScreenViewModel<CountryHrRequirementViewModel, CountryHrRequirement>>(
                Configs.CountryHrRequirementScreenConfig);
        }

        private void OpenTestTypeCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<EditScreenViewModel<TestTypeViewModel, TestType>>(
                Configs.TestTypesScreenConfig);
        }

        private void OpenFacilityTypeCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<EditScreenViewModel<FacilityTypeViewModel, FacilityType>>(
                Configs.FacilityTypesScreenConfig);
        }

        private void OpenFacilityLevelCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<EditScreenViewModel<FacilityLevelViewModel, FacilityLevel>>(
                Configs.FacilityLevelScreenConfig);
        }

        private void OpenEquipmentsCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<EditScreenViewModel<EquipmentViewModel, Equipment>>(
                Configs.EquipmentsScreenConfig);
        }

        private void OpenTestSitesInfoCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<EditScreenViewModel<TestSitesInfoViewModel, TestSitesInfo>>(
               Configs.TestSitesInfoScreenConfig);
        }

        private void OpenReferralLinkageCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<EditScreenViewModel<ReferralLinkageViewModel, ReferralLinkage>>(
               Configs.ReferralLinkageScreenConfig);
        }

        private void OpenTransitTimeOverrideCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<EditScreenViewModel<TransitTimeOverrideViewModel, TransitTimeOverride>>(
               Configs.TransitTimeOverrideScreenConfig);
        }

        private void OpenSitesCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<EditScreenViewModel<SiteViewModel, Site>>(
                Configs.SitesScreenConfig);
        }

        private void OpenEqaTestResultsCommandHandler(TestType testType)
        {
            // The configuration is built for the chosen test type, so each test type gets its own
            // window title.
            var screenConfig = Configs.EqaTestResultsConfig(testType);

            // The predicate is true only for results whose TestType equals the chosen one, and the
            // action assigns that TestType to a result; both capture testType, so each opened
            // screen stays tied to one test type.
            _screenViewModelManager.CreateViewModel<EditScreenViewModel<EqaResultViewModel, EqaResult>>(
                screenConfig.WindowTitle, 
                screenConfig,
                new Func<EqaResult, bool>(m => m.TestType.Equals(testType)),
                new Action<EqaResult>(m => m.TestType = testType));
        }

        private void OpenOptimizationRunsCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<EditScreenViewModel<OptimizationRunViewModel, OptimizationRun>>(
                Configs.OptimizationRunsScreenConfig);
        }

        private void OpenOptimizationResultsCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<EditScreenViewModel<OptimizationResultViewModel, OptimizationResult>>(
                Configs.OptimizationResultsScreenConfig);
        }

        private void OpenOptimizationTestSitesCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<EditScreenViewModel<OptimizationTestSitesInfoViewModel, OptimizationTestSitesInfo>>(
                Configs.OptimizationTestSitesScreenConfig);
        }

        private void OpenOptimizationSummaryCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<EditScreenViewModel<OptimizationSummaryViewModel, OptimizationSummary>>(
                Configs.OptimizationSummaryScreenConfig);
        }

        private void OpenPatientNumbersCommandHandler()
        {
            // Edits Site entities through a separate row view model, giving a second screen over
            // the same table as the Sites screen.
            _screenViewModelManager.CreateViewModel<EditScreenViewModel<PatientNumbersViewModel, Site>>(
                Configs.PatientNumbersConfig);
        }

        #region MenuItems

        public List<TableNavigatorItemViewModel> MenuItems { get; private set; }


        /// <summary>
        /// Fixed list of editable reference tables; items given a TitleBrush are drawn in that
        /// color, and the others keep the item's default.
        /// </summary>
        private TableNavigatorItemViewModel MasterData
        {
            get
            {
                return new TableNavigatorItemViewModel()
                {
                    Name = "MASTER DATA",
                    Children = new ObservableCollection<TableNavigatorItemViewModel>()
                        {
                            new TableNavigatorItemViewModel()
                                { 
                                    Name = "Facility Type", 
                                    Command = OpenFacilityTypeCommand 
                                },
                            new TableNavigatorItemViewModel()
                                { 
                                    Name = "Facility Level", 
                                    Command = OpenFacilityLevelCommand 
                                }, 
                            new TableNavigatorItemViewModel()
                                { 
                                    Name = "Test Type", 
                                    Command = OpenTestTypeCommand 
                                }, 
                            new TableNavigatorItemViewModel()
                                { 
                                    Name = "Equipment Type", 
                                    Command = OpenEquipmentsCommand 
                                },
                            new TableNavigatorItemViewModel()
                                { 
                                    Name = "Sites", 
                                    Command = OpenSitesCommand 
                                },
                            new TableNavigatorItemViewModel()
                                { 
                                    Name = "Test Sites Info", 
                                    Command = OpenTestSitesInfoCommand 
                                },
                            new TableNavigatorItemViewModel()
                                { 
                                    Name = "Referral Linkage", 
                                    Command = OpenReferralLinkageCommand,
                                    TitleBrush = new SolidColorBrush(Colors.Blue)
                                }, 
                            new TableNavigatorItemViewModel()
                                { 
                                    Name = "Patient Numbers", 
                                    Command = OpenPatientNumbersCommand,
                                    TitleBrush = new SolidColorBrush(Colors.Blue)
                                }, 
                            new TableNavigatorItemViewModel()
                                { 
                                    Name = "Country HR Req.'s", 
                                    Command = OpenCountryHrRequirementCommand,
                                    TitleBrush = new SolidColorBrush(Colors.Magenta)
                                }, 
                            new TableNavigatorItemViewModel()
                                { 
                                    Name = "Transit Time Override", 
                                    Command = OpenTransitTimeOverrideCommand,
                                    TitleBrush = new SolidColorBrush(Colors.Blue)
                                }, 
                       }
                };
            }
        }

        /// <summary>
        /// The children are built from the cached TestType collection through a converting
        /// collection, so there is one entry per test type; a test type named "HIV" would give "EQA
        /// Test HIV".
        /// </summary>
        private TableNavigatorItemViewModel TestData
        {
            get
            {
                // Every child shares the one parameterized command and passes its own TestType as
                // CommandParameter, which is how OpenEqaTestResultsCommandHandler learns which
                // test type to open.
                return new TableNavigatorItemViewModel()
                {
                    Name = "TEST DATA",
                    Children = new ConvertingObservableCollection<TestType, TableNavigatorItemViewModel>(
                        SimpleIoc.Default.GetInstance<IMasterDataCache>().GetFor<TestType>(),
                        tt => new TableNavigatorItemViewModel()
                            {
                                Name = String.Format("EQA Test {0}", tt.Name),
                                Command = OpenEqaTestResultsCommand,
                                CommandParameter = tt,
                                TitleBrush = new SolidColorBrush(Colors.Magenta)
                            })
                };
            }
        }

        /// <summary>
        /// Fixed list of screens over optimization results, each drawn in blue.
        /// </summary>
        private TableNavigatorItemViewModel OutputData
        {
            get
            {
                return new TableNavigatorItemViewModel()
                {
                    Name = "OUTPUT DATA",
                    Children = new ObservableCollection<TableNavigatorItemViewModel>()
                        {
                            new TableNavigatorItemViewModel()
                                { 
                                    Name = "Optimization Runs", 
                                    Command = OpenOptimizationRunsCommand,
                                    TitleBrush = new SolidColorBrush(Colors.Blue)
                                },
                            new TableNavigatorItemViewModel()
                                { 
                                    Name = "Optimization Summary", 
                                    Command = OpenOptimizationSummaryCommand,
                                    TitleBrush = new SolidColorBrush(Colors.Blue)
                                },
                            new TableNavigatorItemViewModel()
                                { 
                                    Name = "Optimization Results", 
                                    Command = OpenOptimizationResultsCommand,
                                    TitleBrush = new SolidColorBrush(Colors.Blue)
                                },
                             new TableNavigatorItemViewModel()
                                { 
                                    Name = "Optimization Test Sites", 
                                    Command = OpenOptimizationTestSitesCommand,
                                    TitleBrush = new SolidColorBrush(Colors.Blue)
                                },
                       }
                };
            }
        }
        #endregion

        private void DatabaseBackupCommandHandler()
        {
            // Any exception from the backup leads to the same error message, and the exception
            // details are not shown or kept.
            try
            {
                _dbHelper.Backup();
                MessageBox.Show(UIHelper.GetActiveWindow(), StringResources.Main_DbBackupSuccessful, StringResources.Main_DbBackup);
            }
            catch (Exception)
            {
                MessageBox.Show(UIHelper.GetActiveWindow(), StringResources.Main_DbBackupError, StringResources.Main_DbBackup);
            }
        }

        private void DatabaseExcelImportCommandHandler()
        {
            // The warning, the confirmation text and the question are shown as three lines in one
            // Yes/No box.
            string message = String.Format("{0}\n{1}\n{2}", StringResources.Warning, StringResources.Import_TestDataConfirmation, StringResources.Import_Question);
            MessageBoxResult result = MessageBox.Show(UIHelper.GetActiveWindow(), message, StringResources.Import_Title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            // Closing the box or answering No ends the import before any file is chosen.
            if (result != MessageBoxResult.Yes)
                return;

            // An empty result means the user declined the remembered file and then cancelled the
            // file dialog.
            string fileName = GetImportFilePath(StringResources.ExcelFileFilter);
            if (string.IsNullOrEmpty(fileName))
                return;

            // The import writes a file path to _exportFilePath through its out parameter whether
            // it succeeds or not, so the remembered path changes on every import.
            if (_dbHelper.ExcelImport(fileName, out _exportFilePath))
            {
                MessageBox.Show(UIHelper.GetActiveWindow(), StringResources.Edit_ImportSuccessful, StringResources.Import_Title);
            }
            else
            {
                // On failure the file named by the import is opened so the user can correct it;
                // that path is also remembered, so the next import can offer it.
                MessageBox.Show(UIHelper.GetActiveWindow(), String.Format(StringResources.Import_FixMistakes, fileName), StringResources.Import_Title);
                _dbHelper.ExcelOpen(_exportFilePath);
            }
        }

        private void DatabaseExcelExportCommandHandler()
        {
            // The dialog is filtered to the same Excel filter used for import.
            var saveFileDialog = new SaveFileDialog() { Filter = StringResources.ExcelFileFilter };
            var result = saveFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool, and only true means a file was chosen; false and
            // null both end the export.
            if (result != true) return;

            // The path is remembered before the export runs, so a later import offers it even if
            // the export reports failure.
            _exportFilePath = saveFileDialog.FileName;

            // The file is opened only when the export reports success.
            if (_dbHelper.ExcelExport(_exportFilePath))
                _dbHelper.ExcelOpen(_exportFilePath);
        }

        private void DatabaseTemplateExcelCommandHandler()
        {
            // Builds a unique temp path by taking a random file name, which creates no file, and
            // swapping its ".tmp" for ".xlsx", e.g. "a1b2c3d4.tmp" becomes
            // "master_data_a1b2c3d4.xlsx" in the temp folder.
            // Replace acts on the whole path, so any ".tmp" inside the temp folder path would be
            // changed too.
            _exportFilePath = Path.Combine(
                Path.GetTempPath(),
                String.Format("master_data_{0}", Path.ChangeExtension(Path.GetRandomFileName(), ".tmp"))).Replace(".tmp", ".xlsx");

            // The template is written to the temp path and then opened; because the path is stored
            // in _exportFilePath, the next import offers this file first.
            _dbHelper.ExcelTemplate(_exportFilePath);
            _dbHelper.ExcelOpen(_exportFilePath);
        }

        /// <summary>
        /// Returns the chosen path, or an empty string when the user declines the remembered file
        /// and cancels the dialog.
        /// </summary>
        private string GetImportFilePath(string fileFilter)
        {
            string fileName = string.Empty;

            // Interaction - Ask user 
            if (!String.IsNullOrEmpty(_exportFilePath))
            {
                // Asked only when a remembered path exists; answering Yes returns it without
                // opening any dialog.
                MessageBoxResult result = MessageBox.Show(UIHelper.GetActiveWindow(), StringResources.Edit_ImportLastFileQst, StringResources.Edit_ImportService,
                    MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    fileName = _exportFilePath;
                }
            }
            // Reached when nothing was remembered or the user answered No.
            if (String.IsNullOrEmpty(fileName))
            {
                // The dialog starts in the temp folder, where the template command writes its
                // files.
                var fd = new OpenFileDialog() { Filter = fileFilter, InitialDirectory = Path.GetTempPath() };
                bool? result = fd.ShowDialog();
                if (result == true)
                {
                    fileName = fd.FileName;
                }
            }
            // The returned path is not checked for existence here; the caller passes it to the
            // import as is.
            return fileName;
        }
    }
}
