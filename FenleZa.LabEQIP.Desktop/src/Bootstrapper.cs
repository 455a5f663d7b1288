/*
 * Brings the application up after App.OnStartup has confirmed this is the only running copy. It
 * registers services and type converters in the SimpleIoc default container, sets up daily NLog
 * file logging and installs the global exception handlers. It then initializes the database. If
 * that fails, it shows an error and shuts down. Otherwise it backs the database up, shows the main
 * screen and hooks the main window's message loop, so that a signal sent through
 * AppSingleton.Message restores the window and brings it to the front.
 */
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Threading;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Common.Interfaces;
using FenleZa.LabEQIP.Data;
using FenleZa.LabEQIP.Data.Database;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Settings;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.Clipboard;
using FenleZa.LabEQIP.Desktop.Services.Converter;
using FenleZa.LabEQIP.Desktop.Services.IOServices;
using FenleZa.LabEQIP.Desktop.Services.Reporting;
using FenleZa.LabEQIP.Desktop.Services.ShpService;
using FenleZa.LabEQIP.Desktop.View.Map;
using FenleZa.LabEQIP.Desktop.View.Windows;
using FenleZa.LabEQIP.Desktop.ViewModel;
using FenleZa.LabEQIP.Desktop.ViewModel.Map;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;
using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;

namespace FenleZa.LabEQIP.Desktop
{
    internal class Bootstrapper : IDisposable
    {
        /// <summary>
        /// The logger is obtained in the static constructor, before ConfigureLogger assigns
        /// LogManager.Configuration; NLog applies that later assignment to existing loggers, so the
        /// "Application start" entry still reaches the daily file.
        /// </summary>
        private static readonly Logger Logger;
        private RootExceptionsHandler _exceptionsHandler;

        /// <summary>
        /// Runs once, on first use of the class, which App.OnStartup does on the UI thread;
        /// DispatcherHelper.Initialize captures that thread's dispatcher for later marshalling back
        /// to the UI.
        /// </summary>
        static Bootstrapper()
        {
            Logger = LogManager.GetCurrentClassLogger();
            DispatcherHelper.Initialize();
        }

        /// <summary>
        /// The order matters: ConfigureLogger resolves IAppDataFolderManager, so services must be
        /// registered first, and the exception handler is installed before the database work so
        /// that failures there are logged and shown.
        /// </summary>
        public Bootstrapper()
        {
            RegisterServices();

            ConfigureLogger();
            InitializeExceptionsHandling();

            Logger.Info("Application start");

            // By the time a failed initialization returns here, shutdown has already been
            // requested, but that does not stop this constructor; the early return is what keeps
            // the backup, the main screen and the message hook from running.
            bool success = InitializeDatabase();
            if (!success)
            {
                return;
            }

            BackupDatabase();

            SimpleIoc.Default.GetInstance<IWindowsManager>().ShowScreen<MainScreenViewModel>();

            // Must follow ShowScreen, because it reads the handle of
            // Application.Current.MainWindow.
            RegisterMainWindowMessagesHandler();
        }

        private void RegisterMainWindowMessagesHandler()
        {
            // When no HwndSource is found for the handle, no hook is added and activation signals
            // sent through AppSingleton are ignored.
            var hsource = HwndSource.FromHwnd(new WindowInteropHelper(Application.Current.MainWindow).Handle);
            if (hsource != null)
            {
                hsource.AddHook(HandleMessages);
            }
        }

        /// <summary>
        /// For AppSingleton.Message it restores a minimized main window and sets Topmost to true
        /// and then back to its earlier value, which raises the window without leaving it always on
        /// top. handled is never set and IntPtr.Zero is returned, so every message still goes on to
        /// normal processing.
        /// </summary>
        private IntPtr HandleMessages(IntPtr handle, int message, IntPtr wParameter, IntPtr lParameter, ref bool handled)
        {
            if (message == AppSingleton.Message)
            {
                Window mainWindow = Application.Current.MainWindow;
                if (mainWindow.WindowState == WindowState.Minimized)
                {
                    mainWindow.WindowState = WindowState.Normal;
                }
                bool topmost = mainWindow.Topmost;
                mainWindow.Topmost = true;
                mainWindow.Topmost = topmost;
            }
            return IntPtr.Zero;
        }

        private void ConfigureLogger()
        {
            try
            {
                var appDataFolderManager = SimpleIoc.Default.GetInstance<IAppDataFolderManager>();

                var config = new LoggingConfiguration();

                // ${shortdate} in the file name gives one log file per day in the logs folder; the
                // layout appends the full exception text only when an entry carries an exception.
                var logFile = new FileTarget
                {
                    Layout = @"${time} [${threadid}] ${uppercase:${level}} ${message} | ${onexception:EXCEPTION OCCURRED\:${exception:format=tostring}}",
                    FileName = System.IO.Path.Combine(appDataFolderManager.LogsFolder, "${shortdate}.log")
                };

                // "*" matches every logger, and Debug is the lowest level written.
                var logRule = new LoggingRule("*", LogLevel.Debug, logFile);

                config.AddTarget("file", logFile);
                config.LoggingRules.Add(logRule);
                LogManager.Configuration = config;
            }
            catch (Exception e)
            {
                // A logging setup failure is reported in a message box and startup continues.
                MessageBox.Show(string.Format(StringResources.Logger_InitializationError, e.Message));
            }
        }

        private void InitializeExceptionsHandling()
        {
            _exceptionsHandler = new RootExceptionsHandler();
        }

        /// <summary>
        /// Each Register call maps an interface, or a concrete class, in the SimpleIoc default
        /// container; instances are created on the first GetInstance call, not here.
        /// </summary>
        private void RegisterServices()
        {
            SimpleIoc.Default.Register<IWindowsManager, WindowsManager>();
            SimpleIoc.Default.Register<IScreenViewModelManager, ScreenViewModelManager>();
            SimpleIoc.Default.Register<IClipboardManager, ClipboardManager>();
            SimpleIoc.Default.Register<IAppDataFolderManager, AppDataFolderManager>();
            SimpleIoc.Default.Register<IResourcesLocator, ResourcesLocator>();

            SimpleIoc.Default.Register<IMigrationsProvider, MigrationsProvider>();
            SimpleIoc.Default.Register<IDatabaseUpdater, DatabaseUpdater>();
            SimpleIoc.Default.Register<IDatabaseInitializer, DatabaseInitializer>();
            SimpleIoc.Default.Register<IConnectionStringProvider, ConnectionStringProvider>();
            SimpleIoc.Default.Register<IDatabaseHelper, DatabaseHelper>();
            SimpleIoc.Default.Register<ISettingsManager, SettingsManager>();

            SimpleIoc.Default.Register<ILayersRelatedDataProvider, LayersRelatedDataProvider>();
            SimpleIoc.Default.Register<IGeometryCache, GeometryCache>();

            SimpleIoc.Default.Register<IMasterDataCache, MasterDataCache>();
            SimpleIoc.Default.Register<IShpExport, ShpExport>();

            SimpleIoc.Default.Register<IThumbnailService, ThumbnailService>();
            SimpleIoc.Default.Register<IBitmapExport, BitmapExport>();

            SimpleIoc.Default.Register<ICalculations, Calculations>();

            SimpleIoc.Default.Register<IMapMarkersFactory, MapMarkersFactory>();

            SimpleIoc.Default.Register<IHIVPatientsDistributionService, HIVPatientsDistributionService>();
            SimpleIoc.Default.Register<IEquipmentUtilizationService, EquipmentUtilizationService>();
            SimpleIoc.Default.Register<IEQAPerformanceService, EQAPerformanceService>();
            SimpleIoc.Default.Register<IOutputReportService, OutputReportService>();

            SimpleIoc.Default.Register<StartPageViewModel>();

            BaseModelConverter<Equipment>.Register();
            BaseModelConverter<FacilityType>.Register();
            BaseModelConverter<FacilityLevel>.Register();
            BaseModelConverter<Site>.Register();
            BaseModelConverter<TestType>.Register();

            RegisterConverter<bool, Services.Converter.BooleanConverter>();
            RegisterConverter<DateTime, Services.Converter.DateTimeConverter>();
            RegisterConverter<int, Services.Converter.Int32Converter>();
            RegisterConverter<double, Services.Converter.DoubleConverter>();
        }

        /// <summary>
        /// Attaches a TypeConverterAttribute to T at runtime, so
        /// TypeDescriptor.GetConverter(typeof(T)) returns TC. For example, after the double
        /// registration, converting a double through TypeDescriptor uses
        /// Services.Converter.DoubleConverter rather than the framework's default converter.
        /// </summary>
        public void RegisterConverter<T, TC>() where TC : TypeConverter
        {
            var converter = new TypeConverterAttribute(typeof(TC));
            TypeDescriptor.AddAttributes(typeof(T), converter);
        }

        /// <summary>
        /// When the initializer reports failure, it shows the error and requests application
        /// shutdown before returning false, which makes the constructor stop.
        /// </summary>
        private bool InitializeDatabase()
        {
            IDatabaseInitializer dbInitializer = SimpleIoc.Default.GetInstance<IDatabaseInitializer>();

            bool success = dbInitializer.Initialize();
            if (!success)
            {
                MessageBox.Show(StringResources.DB_InitializationError);
                Application.Current.Shutdown();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reached only after the database initialized successfully.
        /// </summary>
        private void BackupDatabase()
        {
            // App.OnStartup makes no Bootstrapper in a second instance; the check keeps it from backing up.
            if (AppSingleton.IsSingle)
            {
                var databaseHelper = SimpleIoc.Default.GetInstance<IDatabaseHelper>();
                databaseHelper.AutoBackup(5);
            }
        }

        public void Dispose()
        {
            // Called from App.OnExit; it only writes the exit log entry.
            Logger.Info("Application exit");
        }
    }
}
