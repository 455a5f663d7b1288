namespace FenleZa.LabEQIP.Tests
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using FenleZa.LabEQIP.Common;
    using FenleZa.LabEQIP.Common.Interfaces;
    using FenleZa.LabEQIP.Data.Entities;
    using FenleZa.LabEQIP.Data.Entities.Settings;
    using FenleZa.LabEQIP.Desktop.Services;
    using GalaSoft.MvvmLight.Ioc;
    using Xunit;

    /// <summary>
    /// The optimisation as the optimisation screen starts it. Each test has a database of its own,
    /// since the service takes every site stored. Five sites lie on the equator: test sites A at
    /// longitude 0 and B at 1, S1, S2 and S3 at 0.1, 0.2 and 0.45, each asking 200 CD4 tests a
    /// year, while A holds 528 (two sites) and B 2640; a sixth site has no coordinates.
    /// </summary>
    [Collection("Database")]
    public class OptimizationTests : IDisposable
    {
        private readonly DatabaseFixture _database = new DatabaseFixture();
        private readonly TemporaryFolders _folders = new TemporaryFolders();
        private readonly SettingsManager _settings = new SettingsManager();
        private readonly TestType _cd4 = TestType.ReadFirst("Name = @Name", "@Name", "CD4");

        public OptimizationTests()
        {
            // lp_solve writes each model to the logs folder.
            SimpleIoc.Default.Unregister<IAppDataFolderManager>();
            SimpleIoc.Default.Register<IAppDataFolderManager>(() => _folders);

            NewTestSite("A", 0, 2);
            NewSite("S1", 0.1, 100);
            NewSite("S2", 0.2, 100);
            NewSite("S3", 0.45, 100);
            NewTestSite("B", 1, 10);
            NewSite("U", null, 100);
        }

        public void Dispose()
        {
            SimpleIoc.Default.Unregister<IAppDataFolderManager>();
            _database.Dispose();
            Directory.Delete(_folders.AppDataFolder, true);
        }

        private static Site NewSite(string name, double? longitude, double patientsOnTreatment)
        {
            var site = Site.New();
            site.Name = name;
            site.Code = name;
            site.Latitude = longitude.HasValue ? 0 : (double?)null;
            site.Longitude = longitude;
            site.PatientsOnTreatment = patientsOnTreatment;
            site.Save();
            return site;
        }

        private void NewTestSite(string name, double longitude, double equipmentThroughput, TestType testType = null)
        {
            var info = TestSitesInfo.New();
            info.Site = NewSite(name, longitude, 0);
            info.TestType = testType ?? _cd4;
            info.PrimaryEquip = Equipment.New();
            info.PrimaryEquip.Name = "Analyser " + name;
            info.PrimaryEquip.MaxThroughput = equipmentThroughput;
            info.Save();
        }

        /// <summary>The service as the optimisation screen builds it.</summary>
        private OptimizationService NewService()
        {
            return new OptimizationService(_settings, new Calculations(_settings), Site.List(), TransitTimeOverride.List());
        }

        /// <summary>
        /// Saves a run as the screen does, with the settings its summaries read, runs the service on
        /// the stored test sites that are not excluded, and waits for its worker. The screen hears of
        /// the end through WPF's dispatcher; here the worker posts its completion to the test.
        /// </summary>
        private (OptimizationRun Run, RunWorkerCompletedEventArgs Completion) Optimize(OptimizationService service = null, Action whileRunning = null, params TestType[] testTypes)
        {
            service = service ?? NewService();
            var run = OptimizationRun.New();
            run.Name = "Run";
            run.Timestamp = DateTime.Now;
            run.CircuityFactor = _settings.Optimization_CircuityFactor;
            run.TransportationSpeed = _settings.Optimization_DefaultTransportationSpeed;
            run.CutOff = _settings.Optimization_CutOff;
            run.Save();

            var completion = new CompletionContext();
            var testContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(completion);
            try
            {
                service.DoTestSiteAssignmentsAsync(message => { }, run, TestSitesInfo.List().Where(ts => !ts.IsExcluded), testTypes.Length > 0 ? testTypes : new[] { _cd4 });
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(testContext);
            }
            whileRunning?.Invoke();
            Assert.True(completion.Completed.Task.Wait(TimeSpan.FromSeconds(60)));
            return (run, completion.Completed.Task.Result);
        }

        /// <summary>Takes the worker's completion instead of running it.</summary>
        private class CompletionContext : SynchronizationContext
        {
            public readonly TaskCompletionSource<RunWorkerCompletedEventArgs> Completed = new TaskCompletionSource<RunWorkerCompletedEventArgs>();

            public override void Post(SendOrPostCallback callback, object state)
            {
                if (state is RunWorkerCompletedEventArgs completion)
                    Completed.TrySetResult(completion);
            }
        }

        private static string[] Results(OptimizationRun run)
        {
            return OptimizationResult.List("OptimizationRun = @OptimizationRun", "@OptimizationRun", run)
                .Select(r => FormattableString.Invariant($"{r.SiteName} > {r.TestSiteName} {r.Distance} {r.Time}"))
                .OrderBy(r => r).ToArray();
        }

        [Fact]
        public void OptimizationStoresEachSiteWithItsTestSiteAndTheRunTotals()
        {
            var (run, completion) = Optimize();

            Assert.Null(completion.Result);
            // Distances in km at 1.2 times the great circle, times at 40 km/h without seconds.
            Assert.Equal(new[] { "A > A 0 ", "B > B 0 ", "S1 > A 13.347 20m ", "S2 > A 26.694 40m ", "S3 > B 73.409 1h 50m " }, Results(run));
            var summaries = OptimizationSummary.List("OptimizationRun = @OptimizationRun", "@OptimizationRun", run).ToArray();
            Assert.Equal(new[] { "CD4", null }, summaries.Select(s => s.TestType));
            foreach (var summary in summaries)
            {
                Assert.Equal(113.45, summary.TotalDistance, 3);
                Assert.Equal(22.69, summary.AverageDistance, 3);
                Assert.Equal("2h 50m ", summary.TotalTime);
                Assert.Equal("34m ", summary.AverageTime);
                Assert.Equal(600d / 3168 * 100, summary.TotalUtilization, 6);
                Assert.Equal((400d / 528 + 200d / 2640) * 50, summary.AverageUtilization, 6);
                Assert.Equal(100, summary.Coverage);
                Assert.Equal(0, summary.UnassignedSites);
            }
            var testSites = OptimizationTestSitesInfo.List("OptimizationRun = @OptimizationRun", "@OptimizationRun", run);
            Assert.Equal(new[] { "A 528 400", "B 2640 200" }, testSites.Select(t => $"{t.TestSiteName} {t.MaxThroughput} {t.CurrentThroughput}").OrderBy(t => t));
        }

        [Fact]
        public void RunOverTwoTestTypesStoresOneTotalRowAndEachTypesRangeSpansItsOwnTestSites()
        {
            var viralLoad = TestType.ReadFirst("Name = @Name", "@Name", "Viral Load");
            NewTestSite("C", 0.3, 100, viralLoad);

            var (run, completion) = Optimize(testTypes: new[] { _cd4, viralLoad });

            // Viral Load: 300 tests a year for 26400 at C; CD4 as above, A 75.76 % and B 7.58 % used.
            Assert.Null(completion.Result);
            var summaries = OptimizationSummary.List("OptimizationRun = @OptimizationRun", "@OptimizationRun", run).ToArray();
            Assert.Equal(new[] { "CD4", "Viral Load", null }, summaries.Select(s => s.TestType));
            Assert.Equal(new[] { "7.58-75.76", "1.14-1.14", "1.14-75.76" },
                summaries.Select(s => FormattableString.Invariant($"{s.UtilizationRange.Min:0.00}-{s.UtilizationRange.Max:0.00}")));
        }

        [Fact]
        public void MilesSettingMeansTheSpeedIsInMilesPerHour()
        {
            _settings.Optimization_UnitsOfMeasure = UnitsOfMeasure.Miles;
            _settings.Optimization_DefaultTransportationSpeed = 50;

            // 50 mph is 80.4672 km/h; distances stay stored in km.
            Assert.Contains("S1 > A 13.347 9m ", Results(Optimize().Run));
        }

        [Fact]
        public void WithoutTheCapacityConstraintEachSiteGoesToItsNearestTestSite()
        {
            _settings.Optimization_CD4UseCapacityConstraint = false;

            // A then serves all three sites: S3 is 1h 30m away from it, against 1h 50m from B.
            Assert.Contains("S3 > A 60.062 1h 30m ", Results(Optimize().Run));
        }

        [Fact]
        public void TransitTimeOverrideTakesThePlaceOfTheComputedTime()
        {
            // Ten minutes from S2 to B, against 2h 40m computed: A then keeps S3, as it can hold two.
            // One from U, which has no coordinates, is left out.
            foreach (var sites in new[] { "B S2", "U A" })
            {
                var transitTime = TransitTimeOverride.New();
                transitTime.Site1 = Site.ReadFirst("Code = @Code", "@Code", sites.Split(' ')[0]);
                transitTime.Site2 = Site.ReadFirst("Code = @Code", "@Code", sites.Split(' ')[1]);
                transitTime.Time = "10m";
                transitTime.Save();
            }

            var results = Results(Optimize().Run);

            Assert.Contains("S2 > B 106.777 10m ", results);
            Assert.Contains("S3 > A 60.062 1h 30m ", results);
        }

        [Fact]
        public void SitesBeyondTheCutOffAreStoredWithoutTestSiteAndReported()
        {
            _settings.Optimization_CutOff = "30m";

            var (run, completion) = Optimize();

            Assert.Equal(string.Format(StringResources.UnassignedSites, "[CD4] = 2"), completion.Result);
            Assert.Equal(new[] { "A > A 0 ", "B > B 0 ", "S1 > A 13.347 20m ", "S2 >  0 ", "S3 >  0 " }, Results(run));
            var summary = OptimizationSummary.ReadFirst("OptimizationRun = @OptimizationRun and TestType = @TestType", "@OptimizationRun", run, "@TestType", "CD4");
            Assert.Equal((2, 60d), (summary.UnassignedSites, summary.Coverage));
        }

        [Fact]
        public void ErrorOfTheSolveIsReturnedAsTheMessage()
        {
            // Twenty tests a year for each patient on treatment: 6000 tests for 3168 of capacity.
            _settings.Optimization_CD4PatientsOnTreatmentTestCount = 20;

            var (run, completion) = Optimize();

            Assert.Equal(StringResources.Optimization_IncorrectCapacity, completion.Result);
            Assert.Empty(Results(run));
        }

        [Fact]
        public void CancelStopsTheRunBeforeAnythingIsStored()
        {
            var service = NewService();
            var solving = new ManualResetEventSlim();
            // The worker waits in the first progress event until Cancel aborts it.
            service.TestTypeSolvingChanged += (sender, e) =>
            {
                solving.Set();
                Thread.Sleep(TimeSpan.FromSeconds(30));
            };

            var (run, completion) = Optimize(service, () =>
            {
                Assert.True(solving.Wait(TimeSpan.FromSeconds(30)));
                service.Cancel();
            });

            Assert.True(completion.Cancelled);
            Assert.Empty(Results(run));
        }

        [Fact]
        public void CancelAsTheRunEndsLeavesTheThreadThatRanItAlone()
        {
            var service = NewService();
            Thread worker = null;
            service.TestTypeSolvingChanged += (sender, e) => worker = Thread.CurrentThread;
            // The run has ended, and its completion is still on its way to the screen.
            Assert.Null(Optimize(service).Completion.Result);
            // Later work of the pool that lands on the same thread waits there for the cancel.
            var landed = new ManualResetEventSlim();
            var aborted = new TaskCompletionSource<bool>();
            Assert.True(SpinWait.SpinUntil(() =>
            {
                ThreadPool.QueueUserWorkItem(state =>
                {
                    if (Thread.CurrentThread != worker || landed.IsSet) return;
                    try { landed.Set(); aborted.Task.Wait(1000); aborted.TrySetResult(false); }
                    catch (ThreadAbortException) { Thread.ResetAbort(); aborted.TrySetResult(true); }
                });
                return landed.Wait(10);
            }, TimeSpan.FromSeconds(30)));

            service.Cancel();

            Assert.False(aborted.Task.Result);
        }
    }
}
