/*
 * Wraps a stored site map layer and works out which sites it shows. The layer is filtered by test
 * type, facility type, a saved site filter and an optional filter on a related table. Property
 * setters write into the model. ModelUpdatedEventHandler saves on almost every change and reruns
 * LoadRelatedEntities whenever a filtering property changes. Selection lists for markers, colors,
 * sizes, filters and types come from the layers data provider and the master data cache. Export
 * picks a simple site export when no filter is active, and otherwise hands the whole layer to the
 * export service.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.Filter;
using FenleZa.LabEQIP.Desktop.Services.ShpService;
using FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using Vici.CoolStorage;

#endregion

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map
{
    public class SiteLayerViewModel: EntityViewModelBase<SiteMapLayer>, ISiteLayer
    {
        /// <summary>
        /// Applies the selected saved filter's column conditions to each site in
        /// LoadRelatedEntities.
        /// </summary>
        private readonly FilterManager<Site> _siteFiltersManager;
        private readonly IMasterDataCache _masterDataCache;
        private readonly ILayersRelatedDataProvider _dataProvider;

        /// <summary>
        /// The first load runs before the change handler is attached. Its Sites notification
        /// therefore does not trigger a save.
        /// </summary>
        public SiteLayerViewModel(SiteMapLayer model) : base(model)
        {
            _siteFiltersManager = new FilterManager<Site>(false);
            Sites = new ObservableCollection<ISite>();
            _dataProvider = SimpleIoc.Default.GetInstance<ILayersRelatedDataProvider>();

            _masterDataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();

            LoadRelatedEntities();
            PropertyChanged += ModelUpdatedEventHandler;
        }

        /// <summary>
        /// SetDefaults runs after the handler is attached. Each assignment saves the model, and
        /// none of them are filter properties, so Sites is not reloaded.
        /// </summary>
        public SiteLayerViewModel() : this(null)
        {
            SetDefaults();
        }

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

        public IEnumerable<ISite> Sites { get; private set; }

        public void Delete()
        {
            Model.Delete();
            Model.Layer.Delete();
        }

        /// <summary>
        /// With no test type, no facility type and the first filter selected, the already-computed
        /// Sites list is exported directly. Otherwise the layer itself is passed so the export
        /// service can use its settings.
        /// </summary>
        public void Export(string filePath)
        {
            var export = SimpleIoc.Default.GetInstance<IShpExport>();
            if (TestType == null && FacilityType == null && SelectedFilter.Equals(Filters.First()))
                export.ExportSites(Sites, filePath);
            else
            {
                export.ExportSiteLayer(this, filePath);
            }
        }

        /// <summary>
        /// Always holds Name and Code. TestTypes is added only for a concrete Site with a non-null
        /// TestTypes list, as a comma-separated string; test types "A" and "B" give "A, B".
        /// </summary>
        public Dictionary<string, string> GetMetadata(ISite site)
        {
            var metadata = new Dictionary<string, string>
            {
                {"Name", site.Name},
                {"Code", site.Code}
            };

            var specificSite = site as Site;
            if (specificSite != null && specificSite.TestTypes != null)
            {
                var testTypeNames = string.Join(", ", specificSite.TestTypes.Select(t => t.Name));
                metadata.Add("TestTypes", testTypeNames);
            }

            return metadata;
        }

        public void SetDefaults()
        {
            Layer = MapLayer.New();
            LayerMarker = SiteLayerMarker.List().FirstItem;
            MarkerSize = 12;
            // The data provider supplies the color, so a new layer does not repeat another layer's
            // default.
            MarkerColor = _dataProvider.GetUniqueColor();
        }

        /// <summary>
        /// Rebuilds Sites from the cached site list with four filters applied in order. The result
        /// is materialised with ToList, so later changes need another call.
        /// </summary>
        public virtual void LoadRelatedEntities(IEnumerable itemsSource = null)
        {
            var eqaResultsFiltersManager = new FilterManager<EqaResult>(false);
            var testSitesInfoFiltersManager = new FilterManager<TestSitesInfo>(false);
            Sites =
                _masterDataCache.GetFor<Site>()
                    .Where(s  => TestType == null || TestType.Id == 0 || TestType.Sites.Contains(site => site.Equals(s)))
                    .Where(s => FacilityType == null || FacilityType.Id == 0 || s.FacilityType.Equals(FacilityType))
                    .Where(s => SelectedFilter.Equals(Filters.First()) || _siteFiltersManager.ApplyFilter(SelectedFilter.Columns, s))
                    .Where(s =>
                        {
                            // The related-table filter applies only when a table other than None
                            // is chosen and its filter is not the first entry. The site then
                            // passes if at least one related EqaResult or TestSitesInfo record
                            // matches, matched by table name. In every other case the site passes.
                            if (SelectedAdditionalFilterTable != null && SelectedAdditionalFilterTable != AdditionalFilterTable.None && !SelectedAdditionalFilter.Equals(AdditionalFilters.First()))
                                if (SelectedAdditionalFilterTable.TableName == typeof(EqaResult).Name && s.EqaResults.Any(eqa => eqaResultsFiltersManager.ApplyFilter(SelectedAdditionalFilter.Columns, eqa)))
                                    return true;
                                else if (SelectedAdditionalFilterTable.TableName == typeof(TestSitesInfo).Name && s.TestSitesInfos.Any(ea => testSitesInfoFiltersManager.ApplyFilter(SelectedAdditionalFilter.Columns, ea)))
                                    return true;
                                else
                                    return false;
                                    
                            return true;
                        }).ToList();
            RaisePropertyChanged(() => Sites);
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

        public double MarkerSize
        {
            get { return Model.MarkerSize; }
            set
            {
                Model.MarkerSize = value;
                RaisePropertyChanged(() => MarkerSize);
            }
        }

        public Brush MarkerColor
        {
            get
            {
                return !string.IsNullOrWhiteSpace(Model.MarkerColor) ? MarkerColors.FirstOrDefault(c => c.ToString() == Model.MarkerColor) : null;
            }
            set
            {
                Model.MarkerColor = value == null ? string.Empty : value.ToString();
                RaisePropertyChanged(() => MarkerColor);
            }
        }

        public SiteLayerMarker LayerMarker
        {
            get { return Model.Marker; }
            set
            {
                Model.Marker = value;
                RaisePropertyChanged(() => LayerMarker);
            }
        }

        public bool ShowSiteNames
        {
            get { return Model.ShowSiteNames; }
            set
            {
                Model.ShowSiteNames = value;
                RaisePropertyChanged(() => ShowSiteNames);
            }
        }

        public TestType TestType
        {
            get {  return Model.TestType; }
            set
            {
                // An entity whose IsNew is true is stored as null, so choosing it removes the test
                // type condition. The same rule applies to FacilityType.
                Model.TestType = value.IsNew ? null : value;
                RaisePropertyChanged(() => TestType);
            }
        }

        public FacilityType FacilityType
        {
            get { return Model.FacilityType; }
            set
            {
                Model.FacilityType = value.IsNew ? null : value;
                RaisePropertyChanged(() => FacilityType);
            }
        }

        public Filter SelectedFilter
        {
            // A null stored filter reads back as the first entry of Filters. The setter stores
            // that entry as null, so the two forms stay interchangeable.
            get { return Model.Filter ?? Filters.First(); }
            set
            {
                Model.Filter = (value == null || value.Equals(Filters.First())) ? null : value;
                RaisePropertyChanged(() => SelectedFilter);
            }
        }

        public Filter SelectedAdditionalFilter
        {
            get { return Model.AdditionalFilter ?? AdditionalFilters.First(); }
            set
            {
                Model.AdditionalFilter = (value == null || value.Equals(AdditionalFilters.First())) ? null : value;
                RaisePropertyChanged(() => SelectedAdditionalFilter);
            }
        }

        public AdditionalFilterTable SelectedAdditionalFilterTable
        {
            get {
                // Finds the table whose TableName starts the stored string, skipping None. It
                // returns None when nothing is stored, and null when the stored string matches no
                // table.
                return string.IsNullOrEmpty(Model.AdditionalFilterTable) ? AdditionalFilterTable.None : AdditionalFilterTables.FirstOrDefault(t => t != AdditionalFilterTable.None && Model.AdditionalFilterTable.StartsWith(t.TableName));
            }
            set
            {
                // None is stored as null. The setter then notifies the dependent properties,
                // because the additional filter list depends on the table.
                Model.AdditionalFilterTable = value == AdditionalFilterTable.None ? null : value.TableName;
                RaisePropertyChanged(() => SelectedAdditionalFilterTable);
                RaisePropertyChanged(() => IsAdditionalTableSelected);
                RaisePropertyChanged(() => AdditionalFilters);
                // Resets the filter to the new table's first entry. Because
                // SelectedAdditionalFilter is a watched property, this also saves the model and
                // reloads Sites.
                SelectedAdditionalFilter = AdditionalFilters.First();
            }
        }

        public bool IsAdditionalTableSelected
        {
            get { return SelectedAdditionalFilterTable != AdditionalFilterTable.None; }
        }

        public List<SiteLayerMarker> Markers { get { return _dataProvider.Markers; } }
        public List<SolidColorBrush> MarkerColors { get { return _dataProvider.MarkerColors; } }
        public List<double> MarkerSizes { get { return _dataProvider.MarkerSizes; } }
        /// <summary>
        /// The first entry of this list is treated as the no-filter choice throughout the class.
        /// </summary>
        public IList<Filter> Filters { get { return _masterDataCache.GetFiltersFor<Site>(); } }
        public IEnumerable<FacilityType> FacilityTypes { get { return _masterDataCache.GetWithEmptyFor<FacilityType>(); } }
        public IEnumerable<TestType> TestTypes { get { return _masterDataCache.GetWithEmptyFor<TestType>(); } }
        public List<AdditionalFilterTable> AdditionalFilterTables { get { return _dataProvider.AdditionalFilterTables; } }
        public IEnumerable<Filter> AdditionalFilters { get { return SelectedAdditionalFilterTable.Filters; } }

        protected void ModelUpdatedEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // HasErrors and HasChanges are the only names that skip saving. Every other
            // notification, including Sites raised by LoadRelatedEntities, saves the model.
            if (e.PropertyName == "HasErrors" || e.PropertyName == "HasChanges") return;
            Model.Save();
            // Only these four names reload Sites. SelectedAdditionalFilterTable reaches the reload
            // through the SelectedAdditionalFilter reset in its setter.
            if (e.PropertyName == "SelectedAdditionalFilter" || e.PropertyName == "SelectedFilter" || e.PropertyName == "FacilityType" || e.PropertyName == "TestType")
            {
                LoadRelatedEntities();
            }
        }
    }
}
