/*
 * Combines four map sublayers (links, sites, test sites and unassigned sites) behind one network
 * layer, and keeps their enabled state, order and name in step with a shared MapLayer record. When
 * the model has no layer, construction creates fresh layer records. It then wraps each record in
 * its view model and loads data into all of them. Changing the filter or the selected test type
 * re-runs LoadRelatedEntities, which filters the cached referral linkages and test-site entries
 * and hands the results to every sublayer. When saving is on, most property changes save the
 * model.
 */
using System.Collections.Generic;
using System.Windows.Media;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.Filter;
using FenleZa.LabEQIP.Desktop.Services.ShpService;
using FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;
using GalaSoft.MvvmLight.Ioc;
using System.Linq;
using GalaSoft.MvvmLight.Messaging;
using System.ComponentModel;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map
{
    public class CurrentNetworkMapLayerViewModel : EntityViewModelBase<CurrentNetworkMapLayer>, INetworkLayer
    {
        private readonly IMasterDataCache _masterDataCache;
        private readonly ILayersRelatedDataProvider _dataProvider;
        /// <summary>
        /// Read once from the cache in the constructor, so every reload filters this same
        /// collection.
        /// </summary>
        private readonly IEnumerable<ReferralLinkage> _referralLinkages;

        public CurrentNetworkMapLayerViewModel(CurrentNetworkMapLayer model, bool saveModel = true)
            : base(model)
        {
            _masterDataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();
            _dataProvider = SimpleIoc.Default.GetInstance<ILayersRelatedDataProvider>();
            _referralLinkages = _masterDataCache.GetFor<ReferralLinkage>();
            if (saveModel) PropertyChanged += ModelUpdatedEventHandler;
            // A model without a Layer gets new records for the layer and all four sublayers. These
            // are saved only when saveModel is true.
            if (Model.Layer == null)
            {
                Layer = MapLayer.New();

                Model.LinkLayer = NetworkLinkMapLayer.New();
                Model.SiteLayer = NetworkSiteMapLayer.New();
                Model.TestSiteLayer = NetworkSiteMapLayer.New();
                Model.UnassignedSiteLayer = NetworkSiteMapLayer.New();

                if (saveModel) Model.Save();
            }
            else
            {
                Layer = Model.Layer;
            }

            LinkLayer = new CurrentNetworkLinkLayerViewModel(Model.LinkLayer);
            // Re-raised as this layer's LineColor, which only reads through to LinkLayer.
            LinkLayer.PropertyChanged += LinkLayer_PropertyChanged;

            SiteLayer = new CurrentNetworkSiteLayerViewModel(Model.SiteLayer);
            TestSiteLayer = new CurrentNetworkTestSiteLayerViewModel(Model.TestSiteLayer);
            UnassignedSiteLayer = new CurrentNetworkUnassignedSiteLayerViewModel(Model.UnassignedSiteLayer);

            // Reading each value from Layer and writing it back through the setters copies it onto
            // all four sublayers.
            IsEnabled = Layer.IsEnabled;
            Order = Layer.Order;
            Name = Layer.Name;

            LoadRelatedEntities();
        }

        private void LinkLayer_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "LineColor")
            {
                RaisePropertyChanged(() => LineColor);
            }
        }

        /// <summary>
        /// Passes a null model to the main constructor, which already loads related entities. After
        /// the sublayer defaults are set, the entities are loaded a second time.
        /// </summary>
        public CurrentNetworkMapLayerViewModel(bool saveModel)
            : this(null, saveModel)
        {
            LinkLayer.SetDefaults();
            SiteLayer.SetDefaults();
            TestSiteLayer.SetDefaults();
            UnassignedSiteLayer.SetDefaults();

            LoadRelatedEntities();
        }

        public CurrentNetworkMapLayerViewModel()
            : this(true)
        {

        }

        #region IMapLayer Members

        public bool IsEnabled
        {
            get { return Layer.IsEnabled; }
            set
            {
                // One value is written to the shared layer and to all four sublayers, so this
                // property never enables them separately.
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
                // Test sites sit one step above the rest. For example, Order 5 gives the layer and
                // the other three sublayers 5, and gives TestSiteLayer 6.
                TestSiteLayer.Order = value + 1;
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
        /// Model is deleted before its sublayers, and Model.Layer is read after Model.Delete(), so
        /// the layer record is removed last.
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
            SimpleIoc.Default.GetInstance<IShpExport>().ExportOptimizationLayer(this, filePath);
        }

        #endregion

        #region INetworkLayer Members

        public ILinkLayer LinkLayer { get; set; }

        public ISiteLayer SiteLayer { get; set; }

        public ISiteLayer TestSiteLayer { get; set; }

        public ISiteLayer UnassignedSiteLayer { get; set; }
        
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

        public Filter Filter
        {
            // A null stored filter reads back as the first entry of Filters, and the setter stores
            // null for that entry, so Filters[0] means no filter. For example, selecting
            // Filters[0] saves null, and reading the property back returns Filters[0]. First()
            // throws if Filters is empty.
            get { return Model.Filter ?? Filters.First(); }
            set
            {
                Model.Filter = value == null || value.Equals(Filters.First()) ? null : value;
                LoadRelatedEntities();
                RaisePropertyChanged(() => Filter);
            }
        }

        public TestType SelectedTestType
        {
            get { return Model.TestType; }
            set
            {
                // An unsaved (IsNew) test type is stored as null, the same as a null one, which
                // makes LoadRelatedEntities accept every test type.
                Model.TestType = value == null || value.IsNew ? null : value;
                LoadRelatedEntities();
                RaisePropertyChanged(() => SelectedTestType);
            }
        }

        public Brush LineColor
        {
            // Null until the constructor has created LinkLayer.
            get { return LinkLayer == null ? null : LinkLayer.LineColor; }
        }

        /// <summary>
        /// Static, so every instance of this class shares one filter manager.
        /// </summary>
        private static readonly FilterManager<ReferralLinkage> FilterManager =
            new FilterManager<ReferralLinkage> (false);

        #endregion

        #region ILayersRelatedDataProvider members

        /// <summary>
        /// The lists below pass straight through to the shared data provider or the master data
        /// cache.
        /// </summary>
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

        public IEnumerable<TestType> TestTypes
        {
            get { return _masterDataCache.GetWithEmptyFor<TestType>();}
        }

        public IList<Filter> Filters { get { return _masterDataCache.GetFiltersFor<ReferralLinkage>();} }

        #endregion

        protected void ModelUpdatedEventHandler(object sender, PropertyChangedEventArgs e)
        {
            // Changes to HasErrors and HasChanges are ignored. Any other property change saves the
            // model at once.
            if (e.PropertyName == "HasErrors" || e.PropertyName == "HasChanges") return;
            Model.Save();
        }

        private void LoadRelatedEntities()
        {
            // A link must match the selected test type when one is set. It must also pass the
            // filter's columns, unless the first (no-filter) entry is selected. Test-site entries
            // are filtered by test type only.
            var links = _referralLinkages
                            .Where(o => SelectedTestType == null || o.TestType.Equals(SelectedTestType))
                            .Where(o => Filter.Equals(Filters.First()) || FilterManager.ApplyFilter(Filter.Columns, o))
                            .ToList();
            var testSites = _masterDataCache.GetFor<TestSitesInfo>()
                            .Where(t => SelectedTestType == null || t.TestType.Equals(SelectedTestType))
                            .ToList();
            // The link and site layers get the same filtered links. The unassigned layer is cast
            // to its concrete type, because its one-argument LoadRelatedEntities does nothing and
            // only the two-argument overload sets its Sites.
            LinkLayer.LoadRelatedEntities(links);
            TestSiteLayer.LoadRelatedEntities(testSites);
            SiteLayer.LoadRelatedEntities(links);
            ((CurrentNetworkUnassignedSiteLayerViewModel)UnassignedSiteLayer).LoadRelatedEntities(links, testSites);
        }
    }
}
