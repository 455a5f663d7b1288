/*
 * Assigns geocoded sites to testing sites separately for each test type and stores the outcome as
 * optimization records. The constructor turns geocoded sites into solver points and transit-time
 * overrides into relations for a GapSolver. DoTestSiteAssignmentsAsync then runs the work on a
 * background worker started through a newly created AppDomain. For each requested type, the work
 * weights the points, has the solver classify them against that type's testing sites, and saves
 * sites, results, test-site info and a summary in one transaction; it then writes a total summary
 * across types. Progress is passed on through two events, and Cancel aborts the worker and unloads
 * the domain.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Entities.Settings;
using FenleZa.LabEQIP.Data.Validation.Converters;
using FenleZa.LabEQIP.Desktop.Services.Classification;
using Vici.CoolStorage;
using Centroid = FenleZa.LabEQIP.Desktop.Services.Classification.Centroid;
using Point = FenleZa.LabEQIP.Desktop.Services.Classification.Point;
using TimeSpanConverter = FenleZa.LabEQIP.Data.Validation.Converters.TimeSpanConverter;

namespace FenleZa.LabEQIP.Desktop.Services
{
    /// <summary>
    /// The shared _points list is reused for every test type; their weights are rewritten before
    /// each classification.
    /// </summary>
    public class OptimizationService : IOptimizationService
    {
        /// <summary>
        /// Holds only geocoded sites; SetPointTestCounts matches points back to these by Id.
        /// </summary>
        private readonly List<Site> _sites;
        /// <summary>
        /// Holds one point per entry of _sites, in the same order and with the same Id, built once
        /// and handed to the solver for every test type.
        /// </summary>
        private readonly List<Point> _points;

        private readonly GapSolver _gapSolver;
        private readonly ISettingsManager _settingsManager;
        private readonly ICalculations _calculations;

        /// <summary>
        /// Holds the domain and worker of the most recent call, kept so that Cancel and the next
        /// call can reach them.
        /// </summary>
        private AppDomain _domain;
        private AbortableBackgroundWorker _worker;

        public event EventHandler<SolveProgressEventArgs> SolveProgressChanged;
        public event EventHandler<TestTypeSolvingEventArgs> TestTypeSolvingChanged;

        public OptimizationService(ISettingsManager settingsManager, ICalculations calculations,
            IEnumerable<Site> sites, IEnumerable<TransitTimeOverride> transitTimeOverrides)
        {
            _settingsManager = settingsManager;
            _calculations = calculations;
            // Non-geocoded sites are dropped here, so ConvertToPoint never meets one on this path.
            _sites = sites.Where(s => s.IsGeocoded).ToList();
            _points = _sites.Select(ConvertToPoint).ToList();

            var speed = ConvertSpeedToKmPerHour(_settingsManager);

            // An override naming a site without coordinates has no points to join and is left out.
            // The query runs lazily, so _points must already be filled when the solver enumerates it.
            var relations = transitTimeOverrides.Where(t => t.Site1.IsGeocoded && t.Site2.IsGeocoded).Select(ConvertToRelation);
            // The cutoff setting is a text time span, turned into ticks, the same unit as the
            // relation times.
            var cutoffTicks = TimeSpanConverter.ConvertToTimeSpan(_settingsManager.Optimization_CutOff).Ticks;

            _gapSolver = new GapSolver(_calculations, _settingsManager.Optimization_CircuityFactor,
                speed, cutoffTicks, relations);
            // Solver progress is forwarded with the solver kept as sender.
            _gapSolver.SolveProgressChanged += GapSolverOnSolveProgressChanged;
        }

        /// <summary>
        /// Abort and Dispose run only while the worker is busy. The domain is unloaded whether or
        /// not work was running, and the field is cleared so the same domain is not unloaded twice.
        /// </summary>
        public void Cancel()
        {
            if (_worker != null && _worker.IsBusy)
            {
                _worker.Abort();
                _worker.Dispose();
            }

            if (_domain != null)
            {
                AppDomain.Unload(_domain);
                _domain = null;
            }
        }

        public void DoTestSiteAssignmentsAsync(Action<string> onCompleted,
            OptimizationRun run, IEnumerable<TestSitesInfo> testSites, params TestType[] testTypes)
        {
            // A fresh domain is created per call; an earlier call's one is unloaded first, and
            // Cancel unloads the latest one.
            if (_domain != null) AppDomain.Unload(_domain);
            _domain = AppDomain.CreateDomain("OptimizationService");

            _worker = new AbortableBackgroundWorker();
            _worker.DoWork +=
                (o, e) => e.Result = DoTestSiteAssignmentsInternal(run, testSites, testTypes);
            _worker.RunWorkerCompleted += (sender, e) =>
            {
                // A cancelled run never calls onCompleted. A null result means all sites were
                // assigned; otherwise the string is an error, one the work threw included, or the
                // list of unassigned counts.
                if (!e.Cancelled)
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
                        new Action(() => onCompleted(e.Error != null ? e.Error.Message : (string) e.Result)));
            };

            // The worker is started from a callback in the new domain. BackgroundWorker runs
            // DoWork on a background thread, so both progress events are raised off the UI thread.
            _domain.DoCallBack(_worker.RunWorkerAsync);
        }

        /// <summary>
        /// Returns null when every site of every type was assigned, the per-type unassigned counts
        /// otherwise, or the message of the first exception. Types handled before a failing one
        /// stay committed, and no total summary is written in that case.
        /// </summary>
        private string DoTestSiteAssignmentsInternal(OptimizationRun run,
            IEnumerable<TestSitesInfo> testSites, params TestType[] testTypes)
        {
            var notClassifiedSites = new Dictionary<string, int>();

            var allSummaries = new List<OptimizationSummary>();
            foreach (var testType in testTypes)
            {
                FireTestTypeSolvingProgress(new TestTypeSolvingEventArgs(testType.Name));

                // This query is lazy, so each enumeration (Any, then the solver) runs
                // ConvertToCentroid again and recomputes the equipment throughput sums.
                var testTypeSites =
                    testSites.Where(t => t.TestType.Equals(testType) && t.Site.IsGeocoded)
                        .Select(ConvertToCentroid);

                //solve each individual test type
                if (testTypeSites.Any())
                {
                    // Weights on the shared points are overwritten for this type before
                    // classifying.
                    SetPointTestCounts(_points, _sites, testType);

                    // Everything saved for one test type commits or rolls back together.
                    using (var transaction = new CSTransaction(IsolationLevel.ReadCommitted))
                    {
                        try
                        {
                            var result = _gapSolver.Classify(_points, testTypeSites);
                            FireSolveProgress(new SolveProgressEventArgs(
                                SolvingSteps.StoringResults,
                                StringResources.StoringResults));

                            allSummaries.Add(SaveResults(result, testType, run));
                            // A type with 3 unclassified points adds its name with count 3, later
                            // shown as "[name] = 3".
                            if (result.UnclassifiedPoints.Any()) notClassifiedSites.Add(testType.Name, result.UnclassifiedPoints.Count());

                            transaction.Commit();
                        }
                        catch (Exception e)
                        {
                            transaction.Rollback();
                            return e.Message;
                        }
                    }
                }
            }

            // One total summary per run, written after the last test type from all of its summaries.
            if (allSummaries.Count > 0) CreateTotalSummary(run, allSummaries);

            if (notClassifiedSites.Count > 0)
            {
                // Entries are joined with a comma and line break, such as "[A] = 3,\n[B] = 1", and
                // placed into the UnassignedSites resource text.
                return string.Format(StringResources.UnassignedSites,
                    string.Join(",\n",
                        notClassifiedSites.Select(i => string.Format("[{0}] = {1}", i.Key, i.Value))));
            }

            return null;
        }

        /// <summary>
        /// Sets each point's Weight to its site's yearly sample requirement, truncated to int. When
        /// the type has no capacity constraint enabled, every matched point gets 0. A point without
        /// a matching site keeps its previous weight.
        /// </summary>
        private void SetPointTestCounts(IEnumerable<Point> points, IEnumerable<Site> sites, TestType testType)
        {
            foreach (var point in points)
            {
                var site = sites.FirstOrDefault(s => s.Id == point.Id);
                if (site != null)
                    point.Weight = NeedToUseCapacityConstraint(testType) ? (int)_calculations.GetSamplesRequirementsPerYear(testType, site) : 0;
            }
        }

        /// <summary>
        /// The CD4 flag is checked first, then viral load, then EID; any other type gets false, so
        /// its points weigh 0.
        /// </summary>
        private bool NeedToUseCapacityConstraint(TestType testType)
        {
            if (testType.IsCD4) return _settingsManager.Optimization_CD4UseCapacityConstraint;
            if (testType.IsViralLoad) return _settingsManager.Optimization_ViralLoadUseCapacityConstraint;
            if (testType.IsEID) return _settingsManager.Optimization_EIDUseCapacityConstraint;
            return false;
        }

        internal static double ConvertSpeedToKmPerHour(ISettingsManager settingsManager)
        {
            var speed = settingsManager.Optimization_DefaultTransportationSpeed;
            // Miles mean miles per hour; 50 mph becomes 80.4672 km/h.
            if (settingsManager.Optimization_UnitsOfMeasure == UnitsOfMeasure.Miles)
                speed = speed * UniversalConsts.KmInMile;

            return speed;
        }

        /// <summary>
        /// MaxThroughput sums the yearly maximum of all the site's equipment for its monthly usage,
        /// truncated to long. Null is returned for a site without coordinates, though the caller
        /// filters those out first.
        /// </summary>
        private Centroid ConvertToCentroid(TestSitesInfo t)
        {
            if (!t.Site.IsGeocoded) return null;

            return new Centroid
            {
                Id = t.Site.Id,
                Code = t.Site.Code,
                Name = t.Site.Name,
                Latitude = t.Site.Latitude.Value,
                Longitude = t.Site.Longitude.Value,
                MaxThroughput = (long)t.AllEquipments.Sum(e => _calculations.GetMaxThroughputPerYear(e, t.MonthUsage))
            };
        }

        /// <summary>
        /// Builds a Centroid typed as Point, with no throughput set; it returns null only for
        /// non-geocoded sites, which the constructor has already removed.
        /// </summary>
        private Point ConvertToPoint(Site site)
        {
            if (!site.IsGeocoded) return null;

            return new Centroid
            {
                Id = site.Id,
                Code = site.Code,
                Name = site.Name,
                Latitude = site.Latitude.Value,
                Longitude = site.Longitude.Value
            };
        }

        /// <summary>
        /// First throws InvalidOperationException if no point carries an override site's Id, which
        /// happens when that site was not among the sites given to the constructor.
        /// </summary>
        private Relation ConvertToRelation(TransitTimeOverride t)
        {
            return new Relation
            {
                PointA = _points.First(p => p.Id == t.Site1.Id),
                PointB = _points.First(p => p.Id == t.Site2.Id),
                Time = TimeSpanConverter.ConvertToTimeSpan(t.Time).Ticks
            };
        }

        /// <summary>
        /// Unassigned points get a result with no test site and zero distance and time. Each
        /// cluster gets one test-site info record and one result per member, with distance and time
        /// taken from the solver's relation to the centroid. The method returns the summary built
        /// from these records.
        /// </summary>
        private OptimizationSummary SaveResults(ClassificationResult result, TestType testType, OptimizationRun run)
        {
            // This dictionary is keyed by name and shared by unclassified points and centroids, so
            // a name seen twice reuses one OptimizationSite. Cluster members other than the
            // centroid are not looked up here and each get a new site.
            var sites = new Dictionary<string, OptimizationSite>();

            var testSiteInfos = new List<OptimizationTestSitesInfo>();
            var siteResults = new List<OptimizationResult>();

            //unclassified
            foreach (var point in result.UnclassifiedPoints)
            {
                OptimizationSite optSite;
                if (!sites.TryGetValue(point.Name, out optSite))
                {
                    optSite = CreateOptimizationSite(point, run);
                    sites.Add(point.Name, optSite);
                }
                siteResults.Add(CreateOptimizationResult(optSite, null, 0, 0, testType, run));
            }

            //classified
            foreach (var cluster in result.Clusters)
            {
                OptimizationSite testSite;
                if (!sites.TryGetValue(cluster.Centroid.Name, out testSite))
                {
                    testSite = CreateOptimizationSite(cluster.Centroid, run);
                    sites.Add(cluster.Centroid.Name, testSite);
                }

                //create optimization test sites info
                testSiteInfos.Add(CreateOptimizationTestSitesInfo(cluster, testSite, testType, run));
                foreach (var point in cluster.Items)
                {
                    //create opt site
                    var site = point.Equals(cluster.Centroid) ? testSite : CreateOptimizationSite(point, run);
                    var t = _gapSolver.GetRelation(cluster.Centroid, point);

                    //create result
                    siteResults.Add(CreateOptimizationResult(site, testSite, t.Distance, t.Time, testType, run));
                }
            }

            return CreateOptimizationSummary(run, testType, siteResults, testSiteInfos);
        }

        /// <summary>
        /// Each record is saved as soon as it is built, while the caller's transaction is open.
        /// </summary>
        private OptimizationSite CreateOptimizationSite(Point point, OptimizationRun run)
        {
            var optSite = CSObject<OptimizationSite>.New();
            optSite.Name = point.Name;
            optSite.Code = point.Code;
            optSite.Longitude = point.Longitude;
            optSite.Latitude = point.Latitude;
            optSite.OptimizationRun = run;

            optSite.Save();

            return optSite;
        }

        private OptimizationResult CreateOptimizationResult(OptimizationSite site, OptimizationSite testSite,
            double distance, long time, TestType testType, OptimizationRun run)
        {
            var res = CSObject<OptimizationResult>.New();
            res.Site = site;
            res.TestSite = testSite;
            res.TestType = testType.Name;
            res.Distance = distance;
            // Ticks go through TimeSpan into the converter's text form; unassigned results pass 0
            // ticks.
            res.Time = TimeSpanConverter.ConvertToString(TimeSpan.FromTicks(time));
            res.OptimizationRun = run;

            res.Save();

            return res;
        }

        private OptimizationTestSitesInfo CreateOptimizationTestSitesInfo(Cluster cluster, OptimizationSite testSite,
            TestType testType, OptimizationRun run)
        {
            var info = CSObject<OptimizationTestSitesInfo>.New();
            info.TestSite = testSite;
            // Capacity is the cluster's MaxWeight and load is its TotalWeight; _calculations
            // derives utilization from both.
            info.MaxThroughput = cluster.MaxWeight;
            info.CurrentThroughput = cluster.TotalWeight;
            info.Utilization = _calculations.GetTestSiteUtilization(cluster.TotalWeight, cluster.MaxWeight);
            info.TestType = testType.Name;
            info.OptimizationRun = run;

            info.Save();

            return info;
        }

        private OptimizationSummary CreateOptimizationSummary(OptimizationRun run, TestType testType,
            List<OptimizationResult> allResults, List<OptimizationTestSitesInfo> allTestSitesInfo)
        {
            var summary = CSObject<OptimizationSummary>.New();
            summary.OptimizationRun = run;
            summary.TestType = testType.Name;

            // Only results and infos whose TestType text equals testType.ToString() are counted,
            // or all of them when testType is null.
            var results = allResults.Where(r => testType == null || r.TestType == testType.ToString()).ToList();
            var classifiedSites = results.Where(r => r.TestSite != null).ToList();
            var testSites = allTestSitesInfo.Where(t => testType == null || t.TestType == testType.ToString()).ToList();

            //calculations
            summary.UnassignedSites = results.Count(r => r.TestSite == null);

            summary.TotalDistance = 0;

            var totalTimeTicks = 0L;
            foreach (var result in classifiedSites)
            {
                // Distance and time are recomputed from the stored sites with the run's circuity
                // factor and speed, not taken from the saved result values.
                var d = _calculations.GetDistance(result.Site, result.TestSite, run.CircuityFactor);
                summary.TotalDistance += d;
                totalTimeTicks += _calculations.GetTime(d, run.TransportationSpeed);
            }

            summary.TotalTime = TimeSpanConverter.ConvertToString(totalTimeTicks);

            if (classifiedSites.Count > 0)
            {
                // Three classified sites at 10, 20 and 30 give TotalDistance 60 and
                // AverageDistance 20. With no classified sites, the averages are 0 and an empty
                // time text.
                summary.AverageDistance = summary.TotalDistance / classifiedSites.Count;
                summary.AverageTime = TimeSpanConverter.ConvertToString(totalTimeTicks / classifiedSites.Count);
            }
            else
            {
                summary.AverageDistance = 0;
                summary.AverageTime = string.Empty;
            }

            double maxThroughput =
                testSites.Select(ts => ts.MaxThroughput).DefaultIfEmpty().Sum();
            if (maxThroughput.Equals(0))
            {
                summary.TotalUtilization = 0;
            }
            else
            {
                // Summed load over summed capacity as a percentage: loads 300 and 200 over
                // capacities 1000 and 1000 give 25.
                summary.TotalUtilization =
                    testSites.Select(ts => ts.CurrentThroughput).DefaultIfEmpty().Sum() / maxThroughput * 100;
            }

            // A plain mean of per-site utilization, with each test site counted once regardless of
            // its capacity.
            summary.AverageUtilization = testSites.Select(ts => ts.Utilization).DefaultIfEmpty().Sum() / testSites.Count;

            if (allResults.Count == 0)
            {
                summary.Coverage = 0;
            }
            else
            {
                // The share of results that have a test site: 8 of 10 gives 80.
                summary.Coverage = (double)classifiedSites.Count / results.Count * 100;
            }

            summary.Save();

            return summary;
        }

        /// <summary>
        /// Writes the row with a null TestType. Distances, times and unassigned counts are summed
        /// over the types. Averages, utilizations and coverage are unweighted means of the per-type
        /// values, so AverageDistance values of 10 and 30 give 20 whatever each type's site count.
        /// </summary>
        private OptimizationSummary CreateTotalSummary(OptimizationRun run, List<OptimizationSummary> summaries)
        {
            var totalSummary = CSObject<OptimizationSummary>.New();
            totalSummary.OptimizationRun = run;
            totalSummary.TestType = null;
            //calculations
            totalSummary.TotalDistance = summaries.Select(s => s.TotalDistance).DefaultIfEmpty().Sum();
            totalSummary.AverageDistance = summaries.Select(s => s.AverageDistance).DefaultIfEmpty().Average();

            totalSummary.TotalTime =
                TimeSpanConverter.ConvertToString(
                    summaries.Select(s => TimeSpanConverter.ConvertToTimeSpan(s.TotalTime).Ticks)
                        .DefaultIfEmpty()
                        .Sum());

            totalSummary.AverageTime =
                TimeSpanConverter.ConvertToString(
                        summaries.Select(s => TimeSpanConverter.ConvertToTimeSpan(s.AverageTime).Ticks)
                            .DefaultIfEmpty()
                            .Average());

            totalSummary.TotalUtilization = summaries.Select(s => s.TotalUtilization).DefaultIfEmpty().Average();
            totalSummary.AverageUtilization = summaries.Select(s => s.AverageUtilization).DefaultIfEmpty().Average();
            totalSummary.Coverage = summaries.Select(s => s.Coverage).DefaultIfEmpty().Average();
            totalSummary.UnassignedSites = summaries.Select(s => s.UnassignedSites).DefaultIfEmpty().Sum();

            totalSummary.Save();

            return totalSummary;
        }

        /// <summary>
        /// Keeps the solver as sender, so subscribers can tell its steps apart from this class's.
        /// </summary>
        private void GapSolverOnSolveProgressChanged(object sender, SolveProgressEventArgs args)
        {
            FireSolveProgress(sender, args);
        }

        private void FireSolveProgress(SolveProgressEventArgs args)
        {
            FireSolveProgress(this, args);
        }

        /// <summary>
        /// Raised once at the start of each requested type, before its sites are filtered.
        /// </summary>
        private void FireTestTypeSolvingProgress(TestTypeSolvingEventArgs args)
        {
            if (TestTypeSolvingChanged != null)
            {
                TestTypeSolvingChanged(this, args);
            }
        }

        private void FireSolveProgress(object sender, SolveProgressEventArgs args)
        {
            if (SolveProgressChanged != null)
            {
                SolveProgressChanged(sender, args);
            }
        }
    }
}
