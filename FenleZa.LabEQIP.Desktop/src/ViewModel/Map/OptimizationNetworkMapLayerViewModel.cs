/*
 * Builds one map layer out of four sub-layer view models (links, sites, test sites and unassigned
 * sites) that share one persisted MapLayer record and show optimization results. The constructor
 * gets services from SimpleIoc, creates or reuses the stored records, wraps each sub-layer record,
 * and then loads test types and results. The IsEnabled, Order and Name setters push their value
 * into the shared layer and every sub-layer. Changing the filter, run or test type reloads the
 * results, which LoadRelatedEntities narrows step by step as it hands them from one sub-layer to
 * the next. When saveModel is true, most property changes save the model at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.Filter;
using FenleZa.LabEQIP.Desktop.Services.ShpService;
using FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map
{
    public class OptimizationNetworkMapLayerViewModel : EntityViewModelBase<OptimizationNetworkMapLayer>, INetworkLayer
    {
        #region Fields
        private readonly ILayersRelatedDataProvider _dataProvider;
        private readonly IMasterDataCache _masterDataCache;
        private readonly IEnumerable<OptimizationResult> _results;

        /// <summary>
        /// Static, so every instance of this view model uses the same filter manager.
        /// </summary>
        private static readonly FilterManager<OptimizationResult> FilterManager = new FilterManager<OptimizationResult>(false);

        private IEnumerable<string> _testTypes;

        #endregion

        #region Constructors

        public OptimizationNetworkMapLayerViewModel(OptimizationNetworkMapLayer model, bool saveModel = true)
            : base(model)
        {
            _dataProvider = SimpleIoc.Default.GetInstance<ILayersRelatedDataProvider>();
            _masterDataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();

            // The handler is attached before the Layer assignment below, so that assignment
            // already raises a change that saves the model.
            if (saveModel)
                PropertyChanged += ModelUpdatedEventHandler;

            if (Model.Layer == null)
            {
                Layer = CSObject<MapLayer>.New();
                Model.LinkLayer = CSObject<NetworkLinkMapLayer>.New();
                Model.SiteLayer = CSObject<NetworkSiteMapLayer>.New();
                Model.TestSiteLayer = CSObject<NetworkSiteMapLayer>.New();
                Model.UnassignedSiteLayer = CSObject<NetworkSiteMapLayer>.New();
                // The first entry of OptimizationRuns is the empty choice. If Last equals First,
                // the list holds only that entry, so null is stored; otherwise the newest run is
                // used.
                Model.OptimizationRun = OptimizationRuns.Last().Equals(OptimizationRuns.First()) ? null : OptimizationRuns.Last(); // no empty result
                if (saveModel)
                    Model.Save();
            }
            else
            {
                Layer = Model.Layer;
            }
                
            LinkLayer = new OptimizationNetworkLinkLayerViewModel(Model.LinkLayer);
            LinkLayer.PropertyChanged += LinkLayer_PropertyChanged;

            SiteLayer = new OptimizationNetworkSiteLayerViewModel(Model.SiteLayer);

            TestSiteLayer = new OptimizationNetworkTestSiteLayerViewModel(Model.TestSiteLayer);

            UnassignedSiteLayer = new OptimizationNetworkUnassignedSiteLayerViewModel(Model.UnassignedSiteLayer);

            // Assigning through the setters copies the stored values down to the freshly built
            // sub-layers; with saveModel, each assignment also saves.
            IsEnabled = Layer.IsEnabled;
            Order = Layer.Order;
            Name = Layer.Name;

            // Where is deferred and its lambda reads the SelectedOptimizationRun property, so each
            // enumeration filters by the run selected at that moment, not at construction.
            _results = _masterDataCache.GetFor<OptimizationResult>().Where(res =>res.OptimizationRunId==SelectedOptimizationRun.Id);
            LoadTestTypes();
            LoadRelatedEntities();
        }

        /// <summary>
        /// LineColor is computed from LinkLayer, so a change there must be raised again here for
        /// bindings on this view model to update.
        /// </summary>
        private void LinkLayer_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "LineColor")
            {
                RaisePropertyChanged(() => LineColor);
            }
        }

        public OptimizationNetworkMapLayerViewModel(bool saveModel) : this(null, saveModel)
        {
            // Defaults are applied after the chained constructor has loaded entities, and then the
            // loading runs a second time.
            LinkLayer.SetDefaults();
            SiteLayer.SetDefaults();
            TestSiteLayer.SetDefaults();
            UnassignedSiteLayer.SetDefaults();
            LoadRelatedEntities();
        }

        public OptimizationNetworkMapLayerViewModel() : this(true) { }
        #endregion

        #region INetworkLayer

        public bool IsEnabled
        {
            get { return Layer.IsEnabled; }
            set
            {
                Layer.IsEnabled = LinkLayer.IsEnabled = SiteLayer.IsEnabled = TestSiteLayer.IsEnabled = UnassignedSiteLayer.IsEnabled = value;
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        public long Order
        {
            get { return Layer.Order; }
            set
            {
                Layer.Order = LinkLayer.Order = SiteLayer.Order = UnassignedSiteLayer.Order = value;
                // Test sites get one order above the other sub-layers: Order 3 gives TestSiteLayer
                // order 4.
                TestSiteLayer.Order = value+1;
                RaisePropertyChanged(() => Order);
            }
        }

        public string Name
        {
            get { return Layer.Name; }
            set
            {
                Layer.Name = LinkLayer.Name = SiteLayer.Name = TestSiteLayer.Name = UnassignedSiteLayer.Name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        /// <summary>
        /// Model.Layer is read after Model.Delete, and the shared layer record is removed last.
        /// </summary>
        public void Delete()
        {
            Model.Delete();
            LinkLayer.Delete();
            SiteLayer.Delete();
            TestSiteLayer.Delete();
            UnassignedSiteLayer.Delete();
            Model.Layer.Delete();
        }

        public void Export(string filePath)
        {
            // The exporter is resolved on each call rather than held in a field.
            SimpleIoc.Default.GetInstance<IShpExport>().ExportOptimizationLayer(this, filePath);
        }

        public ILinkLayer LinkLayer { get; set; }
        public ISiteLayer SiteLayer { get; set; }
        public ISiteLayer TestSiteLayer { get; set; }
        public ISiteLayer UnassignedSiteLayer { get; set; }

        #endregion

        #region Properties
        public long Id { get { return Model.Id; } }

        public MapLayer Layer
        {
            get { return Model.Layer; }
            set { Model.Layer = value; RaisePropertyChanged(() => Layer);}
        }

        public Filter Filter
        {
            // A null stored filter shows as the first filter, and the setter stores null for that
            // first entry, so the first filter means no filtering.
            get { return Model.Filter == null ? Filters.First() : Model.Filter; }
            set { Model.Filter = value == null || value.Equals(Filters.First())   ? null : value; LoadRelatedEntities(); RaisePropertyChanged(() => Filter); }
        }

        public OptimizationRun SelectedOptimizationRun
        {
            // Same convention as Filter: a null stored run maps to the empty first entry of
            // OptimizationRuns.
            get { return Model.OptimizationRun == null ? OptimizationRuns.First() : Model.OptimizationRun; }
            // Test types are reloaded because they come from the selected run's test-site infos.
            set { Model.OptimizationRun = value == null || value.Equals(OptimizationRuns.First()) ? null : value; LoadRelatedEntities(); LoadTestTypes(); RaisePropertyChanged(() => SelectedOptimizationRun); }
        }

        public Brush LineColor
        {
            get
            {
                return LinkLayer == null ? null : LinkLayer.LineColor;
            }
        }

        public string SelectedTestType
        {
            get { return Model.TestType; }
            // An empty value becomes null; TestTypes starts with string.Empty, so picking that
            // entry removes the test-type restriction.
            set { Model.TestType = string.IsNullOrEmpty(value) ? null :  value; LoadRelatedEntities(); RaisePropertyChanged(() => SelectedTestType); }
        }

        public IList<Filter> Filters
        {
            get
            {
                return _masterDataCache.GetFiltersFor<OptimizationResult>();
            }
        }

        public IEnumerable<string> TestTypes
        {
            get { return _testTypes; }
            set { _testTypes = value; RaisePropertyChanged(() => TestTypes); }
        }

        public IList<OptimizationRun> OptimizationRuns
        {
            get
            {
                return _masterDataCache.GetWithEmptyFor<OptimizationRun>();
            }
        }

        public List<ArrowListItem> Arrows
        {
            get { return _dataProvider.Arrows; }
        }

        public List<SolidColorBrush> MarkerColors
        {
            get { return _dataProvider.MarkerColors; }
        }

        public List<double> LineThicknesses
        {
            get { return _dataProvider.LineThicknesses; }
        }

        public List<SiteLayerMarker> Markers
        {
            get { return _dataProvider.Markers; }
        }

        public List<double> MarkerSizes
        {
            get { return _dataProvider.MarkerSizes; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Changes to HasErrors or HasChanges are ignored; any other property name saves the whole
        /// model.
        /// </summary>
        protected void ModelUpdatedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasErrors" || e.PropertyName == "HasChanges")
                return;

            Model.Save();
        }

        private void LoadRelatedEntities()
        {
            #region LinkLayer
            // Keeps results of the current run that match the selected test type (if any) and pass
            // the filter columns, unless the first filter is selected.
            List<OptimizationResult> results =
                _results.Where(o => string.IsNullOrEmpty(SelectedTestType) || o.TestType.Equals(SelectedTestType))
                .Where(o => Filter.Equals(Filters.First()) || FilterManager.ApplyFilter(Filter.Columns, o))
                .ToList();

            var testSitesInfo = SelectedOptimizationRun.OptimizationTestSitesInfos;
            LinkLayer.LoadRelatedEntities(results);
            #endregion

            #region TestSiteLayer
            ((OptimizationNetworkTestSiteLayerViewModel)TestSiteLayer).LoadRelatedEntities(results,testSitesInfo);
            #endregion

            #region SiteLayer
            // Depends on TestSiteLayer having loaded just above, so its Sites reflect the current
            // results; results at those sites are then dropped.
            results = results.Where(o => !TestSiteLayer.Sites.Contains(o.Site)).ToList();
            SiteLayer.LoadRelatedEntities(results);
            #endregion
            
            #region UnassignedSiteLayer
            // From what is left, keeps results with no test site or whose test site is their own
            // site: a result with SiteId 5 and TestSiteId 5 or null stays, one with TestSiteId 7
            // goes.
            results = results.Where(l => l.SiteId == l.TestSiteId || !l.TestSiteId.HasValue).ToList();
            UnassignedSiteLayer.LoadRelatedEntities(results);
            #endregion
        }

        private void LoadTestTypes()
        {
            // The leading empty string is the "all test types" choice that SelectedTestType turns
            // into null.
            var types= new List<string>{string.Empty};
            types.AddRange(SelectedOptimizationRun.OptimizationTestSitesInfos.Select(o=>o.TestType).Distinct());

            TestTypes = types;
        }

        #endregion
    }
}
