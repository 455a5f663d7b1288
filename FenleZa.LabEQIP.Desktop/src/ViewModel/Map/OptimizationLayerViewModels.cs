/*
 * View-models for optimization site layers on a map, plus a small holder for an extra filter
 * table. The base layer keeps marker appearance on the persisted layer model. Derived layers
 * override LoadRelatedEntities to pick which sites to show from a set of site linkages. The
 * constructor pulls the data provider and the cached optimization sites from SimpleIoc.
 * LoadRelatedEntities must run before Sites has content and before GetMetadata can add linkage
 * details. Any appearance setter raises PropertyChanged, and the layer's own handler then saves
 * the model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using ISite = FenleZa.LabEQIP.Data.Entities.Interfaces.ISite;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.ShpService;
using FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map
{
	/// <summary>
	/// A view-model for the site map layers that are either assigned and unassigned
	/// Provides other functionality needed for managing these elements in the view
	/// for example, the appearance of these elements on the map
	/// </summary>
	public class OptimizationNetworkSiteLayerViewModel : EntityViewModelBase<NetworkSiteMapLayer>, ISiteLayer
	{
		protected readonly ILayersRelatedDataProvider DataProvider;
		/// <summary>
		/// Null until LoadRelatedEntities runs; while null, the base GetMetadata returns only name
		/// and code.
		/// </summary>
		protected IEnumerable<ISiteLinkage> Linkages;
		protected IEnumerable<ISite> _allSites;
		protected Dictionary<int, List<int>> _linkagesMapping;
		private bool _isEnabled;
		private long _order;
		private string _name;

		public OptimizationNetworkSiteLayerViewModel(NetworkSiteMapLayer model)
			: base(model)
		{
			DataProvider = SimpleIoc.Default.GetInstance<ILayersRelatedDataProvider>();
			// The site list is read from the cache once, at construction, and is not refreshed
			// later.
			_allSites = SimpleIoc.Default.GetInstance<IMasterDataCache>().GetFor<OptimizationSite>();
			Sites = new System.Collections.ObjectModel.ObservableCollection<ISite>();
			// The view-model listens to its own change events so that appearance setters persist
			// through ModelUpdatedEventHandler.
			PropertyChanged += ModelUpdatedEventHandler;
		}

		#region Properties

		public bool IsEnabled
		{
			get
			{
				return _isEnabled;
			}
			set
			{
				_isEnabled = value;
				RaisePropertyChanged(() => IsEnabled);
			}
		}

		public long Order
		{
			get
			{
				return _order;
			}
			set
			{
				_order = value;
				RaisePropertyChanged(() => Order);
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
				RaisePropertyChanged(() => Name);
			}
		}

		#endregion

		public void Delete()
		{
			Model.Delete();
		}

		public void Export(string filePath)
		{
			SimpleIoc.Default.GetInstance<IShpExport>().ExportSiteLayer(this, filePath);
		}

		/// <summary>
		/// Example: a site with linkages for test type A with no test site and test type B with
		/// test site X yields Name, Code, "Unassigned per TestTypes" = "A" and "[B] TestSite" = X's
		/// name.
		/// </summary>
		public virtual Dictionary<string, string> GetMetadata(ISite site)
		{
			Dictionary<string, string> metadata = new Dictionary<string, string>
			{
				{ "Name", site.Name },
				{ "Code", site.Code }
			};

			var siteModel = site as OptimizationSite;
			if (siteModel != null)
			{
				if (Linkages == null) return metadata;

				// Cast expects every linkage to be an OptimizationResult and throws
				// InvalidCastException on enumeration otherwise.
				IEnumerable<OptimizationResult> siteLinkages = Linkages
					.Where(l => l.SiteId == siteModel.Id).Cast<OptimizationResult>();

				if (!siteLinkages.Any()) return metadata;

				List<OptimizationResult> unassignedLinkages = siteLinkages.Where(l => l.TestSite == null).ToList();

				if (unassignedLinkages.Any())
				{
					metadata.Add("Unassigned per TestTypes", string.Join(", ", unassignedLinkages.Select(l => l.TestType)));
				}

				List<OptimizationResult> assignedLinkages = siteLinkages.Where(l => l.TestSite != null).ToList();

				if (assignedLinkages.Any())
				{
					foreach (OptimizationResult siteLinkage in assignedLinkages)
					{
						ISite resultTestSite = _allSites.FirstOrDefault(s => s.Id == siteLinkage.TestSiteId);

						// The key is one per test type, so the indexer lets a second linkage with
						// the same test type overwrite the entry instead of throwing. A test site
						// missing from the cache gives a null value.
						metadata[String.Format("[{0}] TestSite", siteLinkage.TestType)] =
							resultTestSite != null ? resultTestSite.Name : null;
					}
				}
			}

			return metadata;
		}

		#region ISiteLayer Members

		public IEnumerable<ISite> Sites { get; protected set; }

		/// <summary>
		/// Each of the three setters raises PropertyChanged, so the model is saved after every
		/// assignment.
		/// </summary>
		public void SetDefaults()
		{
			LayerMarker = SiteLayerMarker.List().FirstItem;
			MarkerSize = 12;
			MarkerColor = DataProvider.GetUniqueColor();
		}

		/// <summary>
		/// The sites excluded here are those linked to themselves or linked without a test site.
		/// Example: linkages 1→1, 2→none and 3→5 exclude sites 1 and 2. Every other cached site is
		/// shown, including sites with no linkage at all.
		/// </summary>
		public virtual void LoadRelatedEntities(IEnumerable linkages)
		{
			Linkages = linkages.Cast<ISiteLinkage>();

			List<int> excludedSiteIds = Linkages
				.Where(l => l.SiteId == l.TestSiteId || !l.TestSiteId.HasValue)
				.Select(l => l.SiteId.Value)
				.ToList();

			// Each cached site is checked against the whole excluded list.
			Sites = _allSites.Where(s => excludedSiteIds.All(id => id != s.Id)).ToList();
			RaisePropertyChanged(() => Sites);
		}

		public long Id
		{
			get { return Model.Id; }
		}

		public double MarkerSize
		{
			get
			{
				return Model.MarkerSize;
			}
			set
			{
				Model.MarkerSize = value;
				RaisePropertyChanged(() => MarkerSize);
			}
		}

		public List<SolidColorBrush> MarkerColors
		{
			get
			{
				return DataProvider.MarkerColors;
			}
		}

		/// <summary>
		/// The model stores the brush as its string form. The getter matches that string against
		/// MarkerColors, so a stored colour not in the list reads back as null.
		/// </summary>
		public Brush MarkerColor
		{
			get
			{
				return !string.IsNullOrWhiteSpace(Model.MarkerColor)
					? MarkerColors.FirstOrDefault(c => c.ToString() == Model.MarkerColor)
					: null;
			}
			set
			{
				// Setting null stores an empty string, which the getter turns back into null.
				Model.MarkerColor = value == null ? string.Empty : value.ToString();
				RaisePropertyChanged(() => MarkerColor);
			}
		}

		public SiteLayerMarker LayerMarker
		{
			get
			{
				return Model.Marker;
			}
			set
			{
				Model.Marker = value;
				RaisePropertyChanged(() => LayerMarker);
			}
		}

		public bool ShowSiteNames
		{
			get
			{
				return Model.ShowSiteNames;
			}
			set
			{
				Model.ShowSiteNames = value;
				RaisePropertyChanged(() => ShowSiteNames);
			}
		}

		#endregion

		protected void ModelUpdatedEventHandler(object sender, PropertyChangedEventArgs e)
		{
			// Every change to a persisted property saves the model at once. HasErrors and
			// HasChanges are state flags, and IsEnabled, Order, Name and Sites live only in this
			// view-model, so none of them triggers a save.
			if (e.PropertyName != "HasErrors" && e.PropertyName != "HasChanges"
				&& e.PropertyName != "IsEnabled" && e.PropertyName != "Order"
				&& e.PropertyName != "Name" && e.PropertyName != "Sites"
				)
				Model.Save();
		}
	}

	/// <summary>
	/// Shows only the sites that serve as a test site in at least one linkage, and reports their
	/// per-test-type utilization.
	/// </summary>
	public class OptimizationNetworkTestSiteLayerViewModel : OptimizationNetworkSiteLayerViewModel
	{
		private IEnumerable<OptimizationTestSitesInfo> _optimizationTestSitesInfos;
		private IList<OptimizationSite> _sites;

		public OptimizationNetworkTestSiteLayerViewModel(NetworkSiteMapLayer model)
			: base(model)
		{
			_sites = SimpleIoc.Default.GetInstance<IMasterDataCache>().GetFor<OptimizationSite>();
		}

		public override Dictionary<string, string> GetMetadata(ISite site)
		{
			Dictionary<string, string> metadata = new Dictionary<string, string>
			{
				{ "Name", site.Name },
				{ "Code", site.Code }
			};

			var siteModel = site as OptimizationSite;
			if (siteModel != null)
			{
				// _optimizationTestSitesInfos is set only by the two-argument LoadRelatedEntities,
				// so that overload has to be called before this one.
				List<OptimizationTestSitesInfo> optimizationTestSitesInfo = _optimizationTestSitesInfos.Where(tsi => tsi.SiteId == siteModel.Id).ToList();

				if (optimizationTestSitesInfo.Any())
				{
					string tests = string.Join(", ", optimizationTestSitesInfo.Select(t => t.TestType));

					metadata.Add("TestTypes", tests);

					foreach (OptimizationTestSitesInfo osInfo in optimizationTestSitesInfo)
					{
						// One entry per test type with two decimals, e.g. a utilization of 37.5
						// becomes "37.50%". A repeated test type overwrites the earlier entry.
						metadata[String.Format("[{0}] Utilization", osInfo.TestType)] = String.Format("{0:0.00}%", osInfo.Utilization);
					}
				}
			}

			return metadata;
		}

		/// <summary>
		/// Stores the utilization data first, then picks sites through the override below.
		/// </summary>
		public void LoadRelatedEntities(IEnumerable<ISiteLinkage> linkages, IEnumerable<OptimizationTestSitesInfo> optimizationTestSitesInfos)
		{
			_optimizationTestSitesInfos = optimizationTestSitesInfos;
			LoadRelatedEntities(linkages);
		}

		public override void LoadRelatedEntities(IEnumerable linkages)
		{
			base.Linkages = linkages.Cast<ISiteLinkage>();
			// Example: linkages 1→5, 2→5 and 3→none give the id list {5}, so only site 5 is shown.
			List<int> idList = Linkages.Where(item => item.TestSiteId.HasValue).Select(q => q.TestSiteId.Value).Distinct().ToList();

			// Sites come from the cached site list, not from the linkages' own Site objects.
			Sites = _sites.Where(item => idList.Contains(item.Id)).ToList();

			RaisePropertyChanged(() => Sites);
		}
	}

	public class OptimizationNetworkUnassignedSiteLayerViewModel : OptimizationNetworkSiteLayerViewModel
	{
		public OptimizationNetworkUnassignedSiteLayerViewModel(NetworkSiteMapLayer model)
			: base(model)
		{
		}

		/// <summary>
		/// Shows the sites whose linkages have no test site. These site objects come from the
		/// linkages themselves rather than from the cache.
		/// </summary>
		public override void LoadRelatedEntities(IEnumerable linkages)
		{
			base.Linkages = linkages.Cast<ISiteLinkage>();

			// Distinct removes a site that appears in several unassigned linkages, using the
			// sites' equality.
			Sites = Linkages.Where(ol => ol.TestSite == null).Select(o => o.Site).Distinct().ToList();

			RaisePropertyChanged(() => Sites);
		}
	}

	/// <summary>
	/// Pairs a display header and a table name with the filters that apply to that table.
	/// </summary>
	public class AdditionalFilterTable
	{
		public string Header { get; set; }

		public string TableName { get; set; }

		public IEnumerable<Filter> Filters { get; private set; }

		/// <summary>
		/// Used only for None: an empty header and table name with a single new Filter.
		/// </summary>
		private AdditionalFilterTable()
		{
			Header = string.Empty;
			TableName = string.Empty;
			Filters = new List<Filter>() { CSObject<Filter>.New() };
		}

		public AdditionalFilterTable(Type entityType, string header, IEnumerable<Filter> filters)
		{
			Header = header;
			// Only the type's simple name is kept, without its namespace.
			TableName = entityType.Name;
			Filters = filters;
		}

		/// <summary>
		/// Shared instance for "no additional table", so callers can compare against it instead of
		/// using null.
		/// </summary>
		public static readonly AdditionalFilterTable None = new AdditionalFilterTable();
	}
}
