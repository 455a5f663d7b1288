/*
 * Home screen view model that exposes the version text, two thumbnail images and commands for
 * opening the map, charts and four report screens. Each command asks the screen view model manager
 * to create the matching view model. The constructor creates each thumbnail file under the
 * thumbnails folder from the resource of the same name if it is missing, and only then loads it.
 * SetThumbnail later renders a UI element into one of those same files through the thumbnail
 * service and publishes the new image.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Common.Interfaces;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;

namespace FenleZa.LabEQIP.Desktop.ViewModel
{
    public class StartPageViewModel : ScreenViewModelBase
    {
        /// <summary>
        /// Each name serves both as the resource key and as the file name on disk.
        /// </summary>
        public const string MapFileName = "MapThumbnail.png";
        public const string ChartFileName = "ChartThumbnail.png";

        private readonly IScreenViewModelManager _screenViewModelManager;

        public string MapFilePath { get; private set; }
        public string ChartFilePath { get; private set; }

        public ICommand OpenSitesMapCommand { get; private set; }
        public ICommand OpenChartsCommand { get; private set; }

        public ICommand OpenHIVPatientsDistributionReportCommand { get; private set; }
        public ICommand OpenEquipmentUtilizationReportCommand { get; private set; }
        public ICommand OpenEQAPerformanceReportCommand { get; private set; }
        public ICommand OpenOutputReportCommand { get; private set; }

        public string VersionString { get; private set; }

        /// <summary>
        /// Reports that the home screen cannot be closed.
        /// </summary>
        public override bool CanClose
        {
           get { return false; }
        }
        
        public StartPageViewModel()
        {
            var currentVersion = Assembly.GetExecutingAssembly().GetName().Version;
            // A version of 2.3 with any build and revision gives "Draft 2.3"; build and revision
            // are not shown.
            VersionString = string.Format("Draft {0}.{1}",currentVersion.Major,currentVersion.Minor);
            Title = "Home";

            // The manager comes from the default SimpleIoc container, so it must be registered
            // before this view model is constructed.
            _screenViewModelManager = SimpleIoc.Default.GetInstance<IScreenViewModelManager>();

            OpenSitesMapCommand = new RelayCommand(OpenSitesMapCommandHandler);
            OpenChartsCommand = new RelayCommand(OpenChartsCommandHandler);
            OpenHIVPatientsDistributionReportCommand = new RelayCommand(OpenHIVPatientsDistributionReportCommandHandler);
            OpenEquipmentUtilizationReportCommand = new RelayCommand(OpenEquipmentUtilizationReportCommandHandler);
            OpenEQAPerformanceReportCommand = new RelayCommand(OpenEQAPerformanceReportCommandHandler);
            OpenOutputReportCommand = new RelayCommand(OpenOutputReportCommandHandler);

            var appFolderManager = SimpleIoc.Default.GetInstance<IAppDataFolderManager>();

            MapFilePath = Path.Combine(appFolderManager.ThumbnailsFolder, MapFileName);
            // Creating the file before LoadFromFile lets the first run load the file copied from
            // the resource.
            CreateIfNotExists(MapFilePath, MapFileName);

            ChartFilePath = Path.Combine(appFolderManager.ThumbnailsFolder, ChartFileName);
            CreateIfNotExists(ChartFilePath, ChartFileName);

            // These are set during construction and raise no change notification.
            MapThumbnail = LoadFromFile(MapFilePath);
            ChartThumbnail = LoadFromFile(ChartFilePath);
        }

        /// <summary>
        /// Each handler only asks the manager to create the view model type, and what is shown
        /// after that is up to the manager.
        /// </summary>
        private void OpenSitesMapCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<MapScreenViewModel>();
        }

        private void OpenChartsCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<ChartsScreenViewModel>();
        }

        private void OpenHIVPatientsDistributionReportCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<HIVPatientsDistributionReportScreenViewModel>();
        }

        private void OpenEquipmentUtilizationReportCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<EquipmentUtilizationReportScreenViewModel>();
        }

        private void OpenEQAPerformanceReportCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<EQAPerformanceReportScreenViewModel>();
        }

        private void OpenOutputReportCommandHandler()
        {
            _screenViewModelManager.CreateViewModel<OutputReportScreenViewModel>();
        }

        public ImageSource MapThumbnail { get; private set; }
        public ImageSource ChartThumbnail { get; private set; }

        /// <summary>
        /// Selects which thumbnail SetThumbnail replaces.
        /// </summary>
        public enum Thumbnail
        {
            Map,
            Chart
        }

        /// <summary>
        /// Writes to the same path the constructor loads from, so the saved image is shown on the
        /// next start. The private auto-property setters raise nothing, so each case raises its own
        /// PropertyChanged.
        /// </summary>
        public void SetThumbnail(UIElement source, Thumbnail startPageControl)
        {
            var thumbnailService = SimpleIoc.Default.GetInstance<IThumbnailService>();

            switch (startPageControl)
            {
                case Thumbnail.Map:
                    MapThumbnail = thumbnailService.SaveThumbnail(source, MapFilePath);
                    RaisePropertyChanged(() => MapThumbnail);
                    break;
                case Thumbnail.Chart:
                    ChartThumbnail = thumbnailService.SaveThumbnail(source, ChartFilePath);
                    RaisePropertyChanged(() => ChartThumbnail);
                    break;
                default:
                    // Reached for values other than Map and Chart, such as a cast integer.
                    throw new ArgumentException(string.Format(StringResources.StartPage_ThumbnailNotFound, startPageControl));
            }
        }

        /// <summary>
        /// Copies the file into memory and closes it before decoding. The image then holds no
        /// handle to the file, which stays free to be written again.
        /// </summary>
        private BitmapImage LoadFromFile(string filePath)
        {
            var memoryStream = new MemoryStream();
            using (var stream = File.Open(filePath, FileMode.Open))
                stream.CopyTo(memoryStream);
            // The decoder reads from the stream's position.
            memoryStream.Position = 0;

            var bImg = new BitmapImage();
            bImg.BeginInit();
            bImg.StreamSource = memoryStream;
            bImg.EndInit();

            return bImg;
        }

        /// <summary>
        /// Copies the resource only when the file is missing. An existing file, such as a saved
        /// thumbnail, is never replaced.
        /// </summary>
        private void CreateIfNotExists(string filePath, string fileName)
        {
            var resourceLocator = SimpleIoc.Default.GetInstance<IResourcesLocator>();
            if (!File.Exists(filePath))
            {
                using (var fileStream = File.Create(filePath))
                    resourceLocator.GetResource(fileName).Content.CopyTo(fileStream);
            }
        }
    }
}
