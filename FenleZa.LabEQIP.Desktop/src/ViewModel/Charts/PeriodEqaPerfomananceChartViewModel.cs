/*
 * Builds per-site score columns for one test type over a date range. The range can be narrowed by
 * region, sample, facility type and a saved column filter. Each selection setter stores its value
 * and calls ReloadChartModel. That method queries EqaResult, groups rows by site and averages
 * their scores. It then splits each average into passed, failed or not-available parts against the
 * test type's PassingThreshold. After Scores is refilled, the pass/fail/not-available counts are
 * recomputed and ChartModelChanged fires. Samples and filters are queried by the selected test
 * type, so the constructor picks a test type before the first load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.Filter;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Charts
{
    public class PeriodEqaPerfomananceChartViewModel : LineChartViewModel
    {
        /// <summary>
        /// One site's column: PassedScore and FailedScore are exclusive, so one holds the average
        /// and the other 0. When the average is null, both comparisons are false and both are 0.
        /// </summary>
        public struct SiteScore
        {
            private double _failedScore;
            public string SiteName { get; set; }
            public double PassedScore { get; set; }

            public double FailedScore
            {
                // The offset applies only to an available, failed site whose stored score is 0 or
                // less. For example, an average of 0 against a threshold of 80 reads back as 0.2,
                // while 45 reads back unchanged.
                get
                {
                    // add little offset to the failed score to make it appear on top of a passed score
                    if (_failedScore <= 0 && !IsPassed && IsAvailable)
                        return _failedScore + 0.2;
                    return _failedScore;
                }
                set { _failedScore = value; }
            }

            /// <summary>
            /// A site with no numeric average gets a full 100 here, so its column spans the scale
            /// while its passed and failed parts are 0.
            /// </summary>
            public double NotAvailableScore
            {
                get { return IsAvailable ? 0 : 100; }
            }

            public bool IsPassed { get; set; }
            public bool IsAvailable { get; set; }
        }

        /// <summary>
        /// Raised at the end of every ReloadChartModel, after Scores and the three counts are
        /// already updated.
        /// </summary>
        public event EventHandler ChartModelChanged;

        private readonly IMasterDataCache _masterDataCache;
        /// <summary>
        /// Applies SelectedFilter's Columns to each EqaResult in memory, after the SQL query has
        /// run.
        /// </summary>
        private readonly FilterManager<EqaResult> _filterManager;
        private FacilityType _selectedFacilityType;
        private TestType _selectedTestType;
        private string _selectedSample;
        private string _selectedRegion;
        /// <summary>
        /// Both ends are inclusive days: the query uses Date &gt;= DateFrom and Date &lt; DateTo +
        /// 1 day.
        /// </summary>
        private DateTime _dateFrom;
        private DateTime _dateTo;
        private Filter _selectedFilter;

        /// <summary>
        /// TestTypes.First() throws when the cache holds no test type, so at least one must exist
        /// before construction.
        /// </summary>
        public PeriodEqaPerfomananceChartViewModel()
        {
            _filterManager = new FilterManager<EqaResult>(false);
            _dateFrom = DateTime.Today.AddDays(-30).Date;
            _dateTo = DateTime.Today.Date;
            _masterDataCache = SimpleIoc.Default.GetInstance<IMasterDataCache>();
            Samples = new ObservableCollection<string>();
            Scores = new ObservableCollection<SiteScore>();
            Filters = new Filter[0];
            Regions = new List<string>
            {
                string.Empty
            };

            //--- select default test type, facility type
            _selectedTestType = TestTypes.First();
            _selectedFacilityType = FacilityTypes.First();

            // The initial load runs before the save/delete handlers are attached.
            RefreshDataCommandHandler();
            // Picks up threshold changes when the selected test type is saved elsewhere.
            CSObject<TestType>.AnyObjectSaved += ReloadPassingThreshold;
            CSObject<Site>.AnyObjectSaved += (o, e) => ReloadRegions();
            CSObject<Site>.AnyObjectDeleted += (o, e) => ReloadRegions();
        }

        public FacilityType SelectedFacilityType
        {
            get { return _selectedFacilityType; }
            set
            {
                // Null and equal values are ignored, so re-selecting the current item does not
                // query again; the other selection setters follow the same rule.
                if ((value != null) && (!value.Equals(_selectedFacilityType)))
                {
                    _selectedFacilityType = value;
                    ReloadChartModel();
                }
            }
        }

        public TestType SelectedTestType
        {
            get { return _selectedTestType; }
            set
            {
                if ((value != null) && (!value.Equals(_selectedTestType)))
                {
                    _selectedTestType = value;

                    // Samples and filters depend on the test type, so they are rebuilt first.
                    // ReloadFilters assigns SelectedFilter through its setter, which can already
                    // reload the chart once before the explicit call below.
                    ReloadSamples();
                    ReloadFilters();
                    ReloadChartModel();
                }
            }
        }

        public double PassingThreshold
        {
            // Reads 0 while no test type is selected.
            get { return SelectedTestType == null ? 0 : SelectedTestType.PassingThreshold; }
        }

        public string SelectedSample
        {
            get { return _selectedSample; }
            set
            {
                if ((value != null) && (!value.Equals(_selectedSample)))
                {
                    _selectedSample = value;
                    ReloadChartModel();
                }
            }
        }

        public string SelectedRegion
        {
            get { return _selectedRegion; }
            set
            {
                if ((value != null) && (!value.Equals(_selectedRegion)))
                {
                    _selectedRegion = value;
                    ReloadChartModel();
                }
            }
        }

        public DateTime DateFrom
        {
            get { return _dateFrom; }
            set
            {
                // No ordering check with DateTo is made. If DateFrom is a later day than DateTo,
                // the query matches nothing and Scores ends up empty.
                if (!value.Equals(_dateFrom))
                {
                    _dateFrom = value;
                    ReloadChartModel();
                }
            }
        }

        public DateTime DateTo
        {
            get { return _dateTo; }
            set
            {
                if (!value.Equals(_dateTo))
                {
                    _dateTo = value;
                    ReloadChartModel();
                }
            }
        }

        public Filter SelectedFilter
        {
            get { return _selectedFilter; }
            set
            {
                if ((value != null) && (!value.Equals(_selectedFilter)))
                {
                    _selectedFilter = value;
                    ReloadChartModel();
                }
            }
        }

        public IEnumerable<TestType> TestTypes
        {
            get { return _masterDataCache.GetFor<TestType>(); }
        }

        public IEnumerable<FacilityType> FacilityTypes
        {
            get { return _masterDataCache.GetWithEmptyFor<FacilityType>(); }
        }

        public List<string> Regions { get; private set; }
        public ObservableCollection<string> Samples { get; private set; }
        public IList<Filter> Filters { get; private set; }
        public ObservableCollection<SiteScore> Scores { get; private set; }
        public int ScoresPassed { get; private set; }
        public int ScoresFailed { get; private set; }
        public int ScoresNotAvailable { get; private set; }

        private double ColumnWidth
        {
            get { return 20; }
        }

        public double ChartWidth
        {
            // Grows with the number of sites; for example, 12 sites give 12 × 20 = 240.
            get { return Scores.Count * ColumnWidth; }
        }

        /// <summary>
        /// Filters and samples are built from _selectedTestType. The chart is loaded last, so it
        /// sees the reset sample, filter and region selections.
        /// </summary>
        protected override void RefreshDataCommandHandler()
        {
            ReloadFilters();
            ReloadSamples();
            ReloadRegions();
            ReloadChartModel();
        }

        private void ReloadSamples()
        {
            Samples.Clear();
            Samples.Add(string.Empty);
            // The leading empty entry means "no sample restriction", matching the LEN(@Sample) = 0
            // test in ReloadChartModel.
            var samples = CSDatabase.GetScalarList<string>(@"SELECT DISTINCT Sample FROM EqaResult WHERE TestTypeId = @TestTypeId", "@TestTypeId", _selectedTestType.Id);
            foreach (var sample in samples)
                Samples.Add(sample);
            // Assigned to the field, so no reload happens here; both callers reload the chart
            // right afterwards.
            _selectedSample = Samples.First();
            RaisePropertyChanged(() => SelectedSample);
            RaisePropertyChanged(() => Samples);
        }

        private void ReloadFilters()
        {
            // Filters are looked up by "EqaResult." plus the test type name. The first entry acts
            // as "no filter": ReloadChartModel skips ApplyFilter while it is selected. First()
            // throws if the list is empty.
            Filters = _masterDataCache.GetFiltersFor($"EqaResult.{_selectedTestType.Name}");
            SelectedFilter = Filters.First();
            RaisePropertyChanged(() => Filters);
            RaisePropertyChanged(() => SelectedFilter);
        }

        private void ReloadRegions()
        {
            Regions.Clear();
            Regions.Add(string.Empty);

            var regions = CSDatabase.GetScalarList<string>(@"SELECT DISTINCT AdministrativeRegion FROM Site ORDER BY AdministrativeRegion");
            // Regions is a plain List, so only the RaisePropertyChanged below tells bindings that
            // its contents changed.
            Regions.AddRange(regions);
            // Resets to the empty entry, meaning "all regions", whenever sites change; the setter
            // reloads the chart when another region was selected.
            SelectedRegion = Regions.First();
            RaisePropertyChanged(() => Regions);
            RaisePropertyChanged(() => SelectedRegion);
        }

        private void ReloadChartModel()
        {
            // Clearing and refilling keeps the same Scores instance that views are bound to.
            Scores.Clear();
            // An empty region or sample, or a null facility type, drops that condition from the
            // query. For example, DateFrom of March 1 and DateTo of March 31 match rows from March
            // 1 up to, but excluding, April 1. The LINQ chain is deferred and runs when enumerated
            // below.
            var eqaResults = EqaResult
                .List("TestType = @TestType and Date >= @DateFrom and Date < @DateTo and (LEN(@Region) = 0 or Site.AdministrativeRegion = @Region) and (LEN(@Sample) = 0 or Sample = @Sample) and (@FacilityType is null or Site.FacilityType = @FacilityType)",
                    new CSParameter("@TestType", _selectedTestType),
                    new CSParameter("@DateFrom", _dateFrom.Date),
                    new CSParameter("@DateTo", _dateTo.AddDays(1).Date),
                    new CSParameter("@Region", _selectedRegion),
                    new CSParameter("@Sample", _selectedSample),
                    new CSParameter("@FacilityType", _selectedFacilityType))
                .Where(o => Equals(SelectedFilter, Filters.First()) || _filterManager.ApplyFilter(SelectedFilter.Columns, o))
                .GroupBy(o => new { SiteId = o.Site.Id })
                .Select(g => new
                {
                    AverageScore = g.Average(o => o.Score),
                    Name = g.First(o => o.Site.Id == g.Key.SiteId).Site.Name,
                })
                .OrderBy(o => o.Name)
                .Select(o => new SiteScore
                {
                    SiteName = o.Name,
                    PassedScore = o.AverageScore >= _selectedTestType.PassingThreshold ? o.AverageScore.Value : 0,
                    FailedScore = o.AverageScore < _selectedTestType.PassingThreshold ? o.AverageScore.Value : 0,
                    IsPassed = o.AverageScore >= _selectedTestType.PassingThreshold,
                    IsAvailable = o.AverageScore.HasValue,
                });
            // Average over nullable scores skips nulls and yields null only when a site has no
            // score. For example, scores 70, 90 and null average to 80; with a threshold of 80
            // that counts as passed, so PassedScore is 80 and FailedScore is 0.
            foreach (var o in eqaResults)
                Scores.Add(o);

            // The counts are computed after Scores is complete, so they describe the rows just
            // loaded.
            ReloadScoreResults();

            RaisePropertyChanged(() => Scores);
            RaisePropertyChanged(() => ChartWidth);
            RaisePropertyChanged(() => PassingThreshold);

            if (ChartModelChanged != null)
                ChartModelChanged(this, EventArgs.Empty);
        }

        private void ReloadScoreResults()
        {
            // The three predicates split every site into exactly one group. The counts therefore
            // always add up to Scores.Count, e.g. 3 passed, 1 failed and 1 not available for 5
            // sites.
            ScoresPassed = Scores.Count(s => s.IsAvailable && s.IsPassed);
            ScoresFailed = Scores.Count(s => s.IsAvailable && !s.IsPassed);
            ScoresNotAvailable = Scores.Count(s => !s.IsAvailable);
            RaisePropertyChanged(() => ScoresPassed);
            RaisePropertyChanged(() => ScoresFailed);
            RaisePropertyChanged(() => ScoresNotAvailable);
        }

        private void ReloadPassingThreshold(TestType sender, EventArgs e)
        {
            // The saved instance replaces the field so PassingThreshold reads the new value.
            // Scores are not rebuilt here; their pass/fail split changes on the next
            // ReloadChartModel.
            if (sender.Equals(_selectedTestType))
            {
                _selectedTestType = sender;
                RaisePropertyChanged(() => SelectedTestType);
                RaisePropertyChanged(() => PassingThreshold);
            }
        }
    }
}
