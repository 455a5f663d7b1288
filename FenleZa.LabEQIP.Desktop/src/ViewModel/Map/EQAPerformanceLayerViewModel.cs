/*
 * Presents a stored EQA performance map layer to the map: name, order and visibility pass through
 * to its MapLayer, while the chosen test type is kept on the layer entity itself. Site marker data
 * comes from IEQAPerformanceService for the current test type. Each marker gets two commands that
 * open chart screens for its site. Every property change except HasErrors and HasChanges saves the
 * entity, and a TestType change also fetches the markers again. The services come from the
 * SimpleIoc default container when the view model is built.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.Reporting;
using FenleZa.LabEQIP.Desktop.Services.ShpService;
using FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;
using Vici.CoolStorage;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;
using FenleZa.LabEQIP.Desktop.Core;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map
{
    public class EQAPerformanceLayerViewModel : EntityViewModelBase<EQAPerformanceMapLayer>, IEQAPerformanceLayer
    {
        private readonly IMasterDataCache _masterDataCache;
        private readonly ILayersRelatedDataProvider _dataProvider;
        private readonly IEQAPerformanceService _service;

        #region Constructors

        public EQAPerformanceLayerViewModel(EQAPerformanceMapLayer model)
            : base(model)
        {
            _masterDataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();
            _dataProvider = SimpleIoc.Default.GetInstance<ILayersRelatedDataProvider>();
            _service = SimpleIoc.Default.GetInstance<IEQAPerformanceService>();
            // ReloadData runs before the handler is subscribed, so the first fill of SitesInfo
            // does not save the entity.
            ReloadData();
            PropertyChanged += ModelUpdatedEventHandler;
        }

        /// <summary>
        /// Builds a new layer. Each assignment below raises PropertyChanged through the handler
        /// that the chained constructor subscribed. Setting Layer therefore saves the entity, and
        /// setting TestType saves it again and reloads the markers for the first test type. First
        /// throws if the master data cache holds no test types.
        /// </summary>
        public EQAPerformanceLayerViewModel()
            : this(null)
        {
            Layer = CSObject<MapLayer>.New();
            TestType = TestTypes.First();
        }

        #endregion

        #region Properties

        public bool IsEnabled
        {
            get { return Layer.IsEnabled; }
            set
            {
                Layer.IsEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        public long Order
        {
            get { return Layer.Order; }
            set
            {
                Layer.Order = value;
                RaisePropertyChanged(() => Order);
            }
        }

        public string Name
        {
            get { return Layer.Name; }
            set
            {
                Layer.Name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// The layer entity is deleted before its MapLayer, and the MapLayer reference is read from
        /// the model after the model's own deletion.
        /// </summary>
        public void Delete()
        {
            Model.Delete();
            Model.Layer.Delete();
        }

        public void Export(string filePath)
        {
        }

        public long Id
        {
            get { return Model.Id; }
        }

        public MapLayer Layer
        {
            get { return Model.Layer; }
            set
            {
                Model.Layer = value;
                RaisePropertyChanged(() => Layer);
            }
        }

        public TestType TestType
        {
            get { return Model.TestType; }
            set
            {
                Model.TestType = value;
                RaisePropertyChanged(() => TestType);
            }
        }

        /// <summary>
        /// ReloadData replaces this array as a whole, and each element carries its own chart
        /// commands.
        /// </summary>
        public EQAPerformanceReportSiteMarkerInfo[] SitesInfo { get; private set; }

        public IList<TestType> TestTypes
        {
            get { return _masterDataCache.GetFor<TestType>(); }
        }

        public string LegendTitle
        {
            get { return "Eqa Results"; }
        }

        public IList<LegendItem<EQAPerformanceReportPassCategory>> LegendItems
        {
            get { return _dataProvider.GetLegendItems<EQAPerformanceReportPassCategory>(); }
        }

        #endregion

        protected void ModelUpdatedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // These two names come from the base class's state tracking and are skipped. Every
            // other notification writes the entity, including the SitesInfo notification raised by
            // ReloadData.
            if (e.PropertyName == "HasErrors" || e.PropertyName == "HasChanges")
                return;
            Model.Save();
            if (e.PropertyName == "TestType")
                ReloadData();
        }

        private void ReloadData()
        {
            var info = _service.GetSitesInfo(TestType);
            foreach (var item in info)
            {
                // Each marker gets fresh commands. The handlers read TestType when they run, so
                // they follow the layer's current test type rather than the one at load time.
                item.PerformanceOverTimeCommand = new ParameterizedRelayCommand<object>(PerformanceOverTimeCommandHandler);
                item.HrStatisticsCommand = new ParameterizedRelayCommand<object>(HrStatisticsCommandHandler);
            }
            SitesInfo = info;
            RaisePropertyChanged(() => SitesInfo);
        }

        /// <summary>
        /// Opens the HR resources chart for the site passed as the command parameter; a parameter
        /// that is not a Site does nothing.
        /// </summary>
        private void HrStatisticsCommandHandler(object sender)
        {
            var site = sender as Site;
            if (site == null)
                return;
            var manager = SimpleIoc.Default.GetInstance<IWindowsManager>();
            manager.ShowScreen<ChartsScreenViewModel>(ChartTypes.HrResources, site, TestType);
        }

        /// <summary>
        /// Same pattern as the HR handler, but opens the site's EQA performance chart.
        /// </summary>
        private void PerformanceOverTimeCommandHandler(object sender)
        {
            var site = sender as Site;
            if (site == null)
                return;
            var manager = SimpleIoc.Default.GetInstance<IWindowsManager>();
            manager.ShowScreen<ChartsScreenViewModel>(ChartTypes.SiteEqaPerformance, site, TestType);
        }
    }
}
