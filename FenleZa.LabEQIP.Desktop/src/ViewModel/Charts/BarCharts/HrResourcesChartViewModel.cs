/*
 * Builds bar-chart data that compares the lab staff available at sites with the country staffing
 * requirement, filtered by a chosen facility level and site. A change to either selection, or any
 * save or delete of a site or requirement record, runs RefreshDataCommandHandler. That handler
 * uses one of two builders: GetAllLevels gives one category per requirement record, summed over
 * nine roles, and GetLevelInfo gives one category per role for a single level. Each refresh
 * replaces HrResources, recomputes MaximumY and raises ChartModelChanged. The site choices come
 * from the master-data cache, narrowed by the chosen level.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Desktop.Services;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Charts.BarCharts
{
    public class HrResourcesChartViewModel : LineChartViewModel
    {
        public event EventHandler ChartModelChanged;

        private readonly IMasterDataCache _masterDataCache;
        FacilityLevel _selectedFacilityLevel;
        Site _selectedSite;

        public HrResourcesChartViewModel()
        {
            // This must be assigned before SelectedFacilityLevel is set below, because
            // FacilityLevels and Sites both read from the cache.
            _masterDataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();

            HrResources = new ObservableCollection<HrResource>();

            // Setting the level through the property also picks the first site of the filtered
            // list and runs a full refresh. This happens before any of the event handlers below
            // are attached.
            SelectedFacilityLevel = FacilityLevels.First();
            GetAllLevels(_selectedSite);

            CountryHrRequirement.AnyObjectSaved += (o, e) => RefreshDataCommandHandler();
            CountryHrRequirement.AnyObjectDeleted += (o, e) => RefreshDataCommandHandler();

            Site.AnyObjectSaved += Site_UpdatedDeleted;
            Site.AnyObjectDeleted += Site_UpdatedDeleted;
        }

        /// <summary>
        /// A changed or removed site can alter the filtered site list as well as the averages, so
        /// the list binding is notified before the chart is rebuilt.
        /// </summary>
        private void Site_UpdatedDeleted(Site sender, EventArgs eventArgs)
        {
            RaisePropertyChanged(() => Sites);
            RefreshDataCommandHandler();
        }

        /// <summary>
        /// A null selection and one with an empty Name are both treated as no filter, meaning all
        /// levels or all sites of a level.
        /// </summary>
        private bool IsEmptyFacilityLevelSelected => _selectedFacilityLevel == null || string.IsNullOrEmpty(_selectedFacilityLevel.Name);
        private bool IsEmptySiteSelected => _selectedSite == null || string.IsNullOrEmpty(_selectedSite.Name);

        public FacilityLevel SelectedFacilityLevel
        {
            get { return _selectedFacilityLevel; }
            set
            {
                if (_selectedFacilityLevel != value)
                {
                    _selectedFacilityLevel = value;
                    RaisePropertyChanged(() => SelectedFacilityLevel);
                    RaisePropertyChanged(() => Sites);
                    // The backing field is written directly rather than through SelectedSite, so
                    // this change triggers only the one refresh below. Sites is read after the
                    // level has changed, so the first entry comes from the new filter.
                    _selectedSite = Sites.First();
                    RaisePropertyChanged(() => SelectedSite);
                    RefreshDataCommandHandler();
                }
            }
        }

        public Site SelectedSite
        {
            get { return _selectedSite; }
            set
            {
                // A null value is ignored and the previous site is kept. The chart is rebuilt
                // before SelectedSite is announced.
                if (value != null && _selectedSite != value)
                {
                    _selectedSite = value;
                    RefreshDataCommandHandler();
                    RaisePropertyChanged(() => SelectedSite);
                }
            }
        }

        public IEnumerable<FacilityLevel> FacilityLevels => _masterDataCache.GetWithEmptyFor<FacilityLevel>();

        public IEnumerable<Site> Sites
        {
            get
            {
                // Keeps entries with an empty Name, every site when no level is chosen, and
                // otherwise only sites whose FacilityLevel equals the chosen level.
                return _masterDataCache.GetWithEmptyFor<Site>().Where(s => string.IsNullOrEmpty(s.Name) || IsEmptyFacilityLevelSelected || s.FacilityLevel.Equals(SelectedFacilityLevel));
            }
        }

        public ObservableCollection<HrResource> HrResources { get; set; }

        /// <summary>
        /// One chart category: a label with its available and required staff counts.
        /// </summary>
        public struct HrResource
        {
            public string Label { get; set; }
            public double Available { get; set; }
            public double Required { get; set; }
        }

        protected override void RefreshDataCommandHandler()
        {
            // With no level chosen, the chart shows one category per requirement record; otherwise
            // it shows one category per role for the chosen level.
            if (IsEmptyFacilityLevelSelected)
                HrResources = GetAllLevels(_selectedSite);
            else
                HrResources = GetLevelInfo(_selectedFacilityLevel, _selectedSite);

            // The axis top is the larger of the highest Available and the highest Required, plus
            // 8, or just 8 with no data. For example, maxima of 12.5 and 15 give 23.
            MaximumY = Math.Max(HrResources.Any() ? HrResources.Max(o => o.Available) : 0, HrResources.Any() ? HrResources.Max(o => o.Required) : 0) + 8;

            RaisePropertyChanged(() => MaximumY);
            // HrResources is a new collection instance on each refresh, so bindings must be told
            // that the property itself changed.
            RaisePropertyChanged(() => HrResources);
            ChartModelChanged?.Invoke(this, EventArgs.Empty);
        }

        private ObservableCollection<HrResource> GetAllLevels(Site selectedSite)
        {
            var hrResources = new ObservableCollection<HrResource>();

            // Records are read in FacilityLevel order, and each becomes one chart category.
            foreach (var countryHrRequirement in CountryHrRequirement.OrderedList("FacilityLevel"))
            {
                Site[] sites;
                // With no site chosen, all sites of the record's level are used; otherwise only
                // the chosen site is used, whatever its level.
                if (IsEmptySiteSelected)
                {
                    sites = Site.List("FacilityLevel = @FacilityLevel ", "@FacilityLevel", countryHrRequirement.FacilityLevel).ToArray();
                }
                else
                {
                    sites = new[] { Site.ReadFirst("Id = @Id", "@Id", selectedSite.Id), };
                }

                // Available is the sum of the nine per-role averages. For example, two sites with
                // 3 and 4 lab technicians add 3.5. The total is rounded to two decimals when the
                // category is added.
                var actualAvailable = 0.0;
                if (sites.Any())
                {
                    actualAvailable = sites.Average(s => s.PhlebotomistHealthCareAuxiliary);
                    actualAvailable += sites.Average(s => s.LabAssistant);
                    actualAvailable += sites.Average(s => s.LabTechnician);
                    actualAvailable += sites.Average(s => s.LabScientist);
                    actualAvailable += sites.Average(s => s.LabQA);
                    actualAvailable += sites.Average(s => s.LabSafety);
                    actualAvailable += sites.Average(s => s.LabLogisticsManager);
                    actualAvailable += sites.Average(s => s.Pathologist);
                    actualAvailable += sites.Average(s => s.Consultant);
                }

                // Required is only filled when there is at least one site, so a level with no
                // sites shows 0 for both values.
                var countryHrRequirementSum = 0.0;
                if (sites.Any())
                {
                    countryHrRequirementSum = countryHrRequirement.PhlebotomistHealthCareAuxiliary;
                    countryHrRequirementSum += countryHrRequirement.LabAssistant;
                    countryHrRequirementSum += countryHrRequirement.LabTechnician;
                    countryHrRequirementSum += countryHrRequirement.LabScientist;
                    countryHrRequirementSum += countryHrRequirement.LabQA;
                    countryHrRequirementSum += countryHrRequirement.LabSafety;
                    countryHrRequirementSum += countryHrRequirement.LabLogisticsManager;
                    countryHrRequirementSum += countryHrRequirement.Pathologist;
                    countryHrRequirementSum += countryHrRequirement.Consultant;
                }

                hrResources.Add(new HrResource
                {
                    Label = countryHrRequirement.FacilityLevel.Name,
                    Available = Math.Round(actualAvailable, 2),
                    Required = countryHrRequirementSum
                });
            }
            return hrResources;
        }

        private ObservableCollection<HrResource> GetLevelInfo(FacilityLevel selectedFacilityLevel, Site selectedSite)
        {
            var hrResources = new ObservableCollection<HrResource>();
            Site[] sites;
            if (IsEmptySiteSelected)
            {
                // The level's site collection is reloaded rather than reused from an earlier read.
                // If it is empty, a single newly created Site is used so that Average has an
                // element and does not throw.
                selectedFacilityLevel.Sites.Refresh();
                sites = selectedFacilityLevel.Sites.DefaultIfEmpty(CSObject<Site>.New()).ToArray();
            }
            else
            {
                sites = new[] { Site.ReadFirst("Id = @Id", "@Id", selectedSite.Id), };
            }

            // The level's first requirement record is used, or a newly created one when the level
            // has none.
            selectedFacilityLevel.CountryHrRequirements.Refresh();
            var countryHrRequirement = selectedFacilityLevel.CountryHrRequirements.DefaultIfEmpty(CSObject<CountryHrRequirement>.New()).FirstOrDefault();

            // Averages are rounded to whole numbers with midpoint-to-even, so 2.5 gives 2 and 3.5
            // gives 4. The embedded line breaks split long axis labels.
            hrResources.Add(new HrResource
            {
                Label = "Phelobotomist/\nHealth care Auxiliary",
                Available = Math.Round(sites.Average(s => s.PhlebotomistHealthCareAuxiliary), MidpointRounding.ToEven),
                Required = countryHrRequirement.PhlebotomistHealthCareAuxiliary
            });
            hrResources.Add(new HrResource
            {
                Label = "Lab Assistant",
                Available = Math.Round(sites.Average(s => s.LabAssistant), MidpointRounding.ToEven),
                Required = countryHrRequirement.LabAssistant
            });
            hrResources.Add(new HrResource
            {
                Label = "Lab Technician",
                Available = Math.Round(sites.Average(s => s.LabTechnician), MidpointRounding.ToEven),
                Required = countryHrRequirement.LabTechnician
            });
            hrResources.Add(new HrResource
            {
                Label = "Lab Scientist",
                Available = Math.Round(sites.Average(s => s.LabScientist), MidpointRounding.ToEven),
                Required = countryHrRequirement.LabScientist
            });
            hrResources.Add(new HrResource
            {
                Label = "Lab QA",
                Available = Math.Round(sites.Average(s => s.LabQA), MidpointRounding.ToEven),
                Required = countryHrRequirement.LabQA
            });
            hrResources.Add(new HrResource
            {
                Label = "Lab Safety",
                Available = Math.Round(sites.Average(s => s.LabSafety), MidpointRounding.ToEven),
                Required = countryHrRequirement.LabSafety
            });
            hrResources.Add(new HrResource
            {
                Label = "Lab Logistics \nManager",
                Available = Math.Round(sites.Average(s => s.LabLogisticsManager), MidpointRounding.ToEven),
                Required = countryHrRequirement.LabLogisticsManager
            });
            hrResources.Add(new HrResource
            {
                Label = "Pathologist",
                Available = Math.Round(sites.Average(s => s.Pathologist), MidpointRounding.ToEven),
                Required = countryHrRequirement.Pathologist
            });
            hrResources.Add(new HrResource
            {
                Label = "Consultant",
                Available = Math.Round(sites.Average(s => s.Consultant), MidpointRounding.ToEven),
                Required = countryHrRequirement.Consultant
            });
            // The nine role categories always come in this fixed order.
            return hrResources;
        }
    }
}
