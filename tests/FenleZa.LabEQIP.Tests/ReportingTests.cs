namespace FenleZa.LabEQIP.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FenleZa.LabEQIP.Data.Entities;
    using FenleZa.LabEQIP.Data.Entities.Interfaces;
    using FenleZa.LabEQIP.Data.Entities.MapLayers;
    using FenleZa.LabEQIP.Data.Entities.Settings;
    using FenleZa.LabEQIP.Desktop.Services;
    using FenleZa.LabEQIP.Desktop.Services.Reporting;
    using FenleZa.LabEQIP.Desktop.ViewModel;
    using FenleZa.LabEQIP.Desktop.ViewModel.Charts;
    using FenleZa.LabEQIP.Desktop.ViewModel.Charts.BarCharts;
    using FenleZa.LabEQIP.Desktop.ViewModel.Map;
    using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;
    using FenleZa.LabEQIP.Desktop.ViewModel.OutputReport;
    using GalaSoft.MvvmLight.Ioc;
    using Vici.CoolStorage;
    using Xunit;

    /// <summary>
    /// The program's master data cache without the sorted WPF views it adds, which do not load
    /// here: the same live lists, and the blank entry first where the program asks for one.
    /// </summary>
    public class EntityListsCache : IMasterDataCache
    {
        private readonly Dictionary<string, object> _lists = new Dictionary<string, object>();

        private TList Get<TList>(string key, Func<TList> create)
        {
            if (!_lists.TryGetValue(key, out var list))
                _lists[key] = list = create();
            return (TList)list;
        }

        public IList<T> GetFor<T>() where T : EntityBase<T> =>
            Get(typeof(T).Name, () => new EntitiesObservableCollection<T>());

        public IList<T> GetWithEmptyFor<T>() where T : EntityBase<T> =>
            Get("Empty" + typeof(T).Name, () => new CompositeObservableCollection<T>(new[] { CSObject<T>.New() }, GetFor<T>()));

        public IList<Filter> GetFiltersFor<T>() where T : EntityBase<T> => GetFiltersFor(typeof(T).Name);

        public IList<Filter> GetFiltersFor(string tableName) =>
            Get("Filters" + tableName, () => new CompositeObservableCollection<Filter>(new[] { Filter.New() }, new EntitiesObservableCollection<Filter>(f => f.TableName == tableName)));
    }

    /// <summary>
    /// Reports, map layer data and charts on a small network stored through the entities, each
    /// test on a fresh database, with the services registered as Bootstrapper registers them.
    /// </summary>
    [Collection("Database")]
    public class ReportingTests : IDisposable
    {
        private readonly DatabaseFixture _database = new DatabaseFixture();
        private readonly TestType _cd4;
        private readonly TestType _eid;
        private readonly Site _labA, _labB, _labC, _labD, _clinic1, _clinic2;

        /// <summary>
        /// CD4 labs on the equator, each machine doing 10 tests a day, used one day a month: 120 a
        /// year. CD4 needs 2 tests a year per patient. Clinic 1 (12 patients, 24 tests) refers to
        /// lab A (one machine), clinic 2 (96 patients, 192 tests) to lab B (two kinds of machine), and
        /// clinic 1 also to lab B for EID. Lab C is excluded and has no position; lab D has no
        /// clinics.
        /// </summary>
        public ReportingTests()
        {
            _cd4 = NewTestType("CD4", 80);
            _eid = NewTestType("EID", 50);
            var machine = NewEquipment("Counter");
            var secondMachine = NewEquipment("Counter 2");
            _labA = NewSite("Lab A", 0);
            _labB = NewSite("Lab B", 10);
            _labC = NewSite("Lab C", null);
            _labD = NewSite("Lab D", 20);
            _clinic1 = NewSite("Clinic 1", 1);
            _clinic1.PatientsOnTreatment = 12;
            _clinic2 = NewSite("Clinic 2", 11);
            _clinic2.PatientsOnTreatment = 48;
            _clinic2.PatientsOnPreTreatment = 48;
            NewTestSite(_labA, machine, null, false);
            NewTestSite(_labB, machine, secondMachine, false);
            NewTestSite(_labC, machine, null, true);
            NewTestSite(_labD, machine, null, false);
            NewLinkage(_cd4, _clinic1, _labA);
            NewLinkage(_cd4, _clinic2, _labB);
            NewLinkage(_eid, _clinic1, _labB);

            var cache = new EntityListsCache();
            var calculations = new Calculations(new SettingsManager());
            Register<IMasterDataCache>(() => cache);
            Register<ISettingsManager>(() => new SettingsManager());
            Register<ICalculations>(() => calculations);
            Register<IEquipmentUtilizationService>(() => new EquipmentUtilizationService(cache, calculations));
            Register<IEQAPerformanceService>(() => new EQAPerformanceService(cache, calculations));
            // The real provider fills WPF brush lists at construction; the layers here only ask
            // it for legends.
            Register<ILayersRelatedDataProvider>(() => null);
        }

        public void Dispose()
        {
            _database.Dispose();
        }

        private static void Register<TInterface>(Func<TInterface> factory) where TInterface : class
        {
            SimpleIoc.Default.Unregister<TInterface>();
            SimpleIoc.Default.Register(factory);
        }

        /// <summary>A new database holds CD4, Viral Load and EID already: those are taken.</summary>
        private static TestType NewTestType(string name, double passingThreshold)
        {
            var testType = TestType.ReadFirst("Name = @Name", "@Name", name) ?? TestType.New();
            testType.Name = name;
            testType.PassingThreshold = passingThreshold;
            testType.Save();
            return testType;
        }

        private Equipment NewEquipment(string name)
        {
            var equipment = Equipment.New();
            equipment.Name = name;
            equipment.MaxThroughput = 10;
            equipment.TestType = _cd4;
            equipment.Save();
            return equipment;
        }

        private static Site NewSite(string name, double? longitude)
        {
            var site = Site.New();
            site.Name = name;
            site.Code = name;
            site.Latitude = longitude.HasValue ? 0 : (double?)null;
            site.Longitude = longitude;
            site.Save();
            return site;
        }

        private void NewTestSite(Site site, Equipment primary, Equipment secondary, bool isExcluded)
        {
            var info = TestSitesInfo.New();
            info.Site = site;
            info.TestType = _cd4;
            info.MonthUsage = 1;
            info.PrimaryEquip = primary;
            info.SecondaryEquip = secondary;
            info.IsExcluded = isExcluded;
            info.Save();
        }

        private static void NewLinkage(TestType testType, Site site, Site testSite)
        {
            var linkage = ReferralLinkage.New();
            linkage.TestType = testType;
            linkage.SiteModel = site;
            linkage.TestSiteModel = testSite;
            linkage.Save();
        }

        private static void NewResult(Site site, TestType testType, string sample, double? score, int daysAgo = 0)
        {
            var result = EqaResult.New();
            result.Site = site;
            result.TestType = testType;
            result.Sample = sample;
            result.Score = score;
            result.Date = DateTime.Today.AddDays(-daysAgo);
            result.Save();
        }

        /// <summary>
        /// CD4 results: lab A's newest results per sample are 90 and 70 (its older 50 is replaced),
        /// lab B scored 0, lab C 100, lab D has a result without a score; an EID result at lab A.
        /// </summary>
        private void SeedResults()
        {
            NewResult(_labA, _cd4, "S1", 50, 2);
            NewResult(_labA, _cd4, "S1", 90);
            NewResult(_labA, _cd4, "S2", 70);
            NewResult(_labA, _eid, "S1", 10);
            NewResult(_labB, _cd4, "S1", 0);
            NewResult(_labC, _cd4, "S1", 100);
            NewResult(_labD, _cd4, "S1", null);
        }

        private static OptimizationSite NewOptimizationSite(OptimizationRun run, string code, double longitude)
        {
            var site = OptimizationSite.New();
            site.OptimizationRun = run;
            site.Name = code;
            site.Code = code;
            site.Latitude = 0;
            site.Longitude = longitude;
            site.Save();
            return site;
        }

        private static void NewOptimizationTestSite(OptimizationRun run, OptimizationSite site, string testType, double utilization)
        {
            var info = OptimizationTestSitesInfo.New();
            info.OptimizationRun = run;
            info.TestSite = site;
            info.TestType = testType;
            info.Utilization = utilization;
            info.Save();
        }

        private static void NewOptimizationResult(OptimizationRun run, OptimizationSite site, OptimizationSite testSite)
        {
            var result = OptimizationResult.New();
            result.OptimizationRun = run;
            result.Site = site;
            result.TestSite = testSite;
            result.TestType = "CD4";
            result.Save();
        }

        /// <summary>
        /// A stored run that sends both clinics to lab A and leaves lab D unassigned; its CD4 test
        /// sites are 30 % and 70 % used.
        /// </summary>
        private static OptimizationRun NewRun()
        {
            var run = OptimizationRun.New();
            run.Name = "Run 1";
            run.Save();
            var labA = NewOptimizationSite(run, "Lab A", 0);
            var labB = NewOptimizationSite(run, "Lab B", 10);
            NewOptimizationTestSite(run, labA, "CD4", 30);
            NewOptimizationTestSite(run, labB, "CD4", 70);
            NewOptimizationTestSite(run, labB, "EID", 95);
            NewOptimizationResult(run, NewOptimizationSite(run, "Clinic 1", 1), labA);
            NewOptimizationResult(run, NewOptimizationSite(run, "Clinic 2", 11), labA);
            NewOptimizationResult(run, NewOptimizationSite(run, "Lab D", 20), null);
            var summary = OptimizationSummary.New();
            summary.OptimizationRun = run;
            summary.TestType = "CD4";
            summary.TotalDistance = 200;
            summary.AverageDistance = 100;
            summary.TotalTime = "8h";
            summary.AverageTime = "4h";
            summary.AverageUtilization = 45;
            summary.Coverage = 50;
            summary.UnassignedSites = 4;
            summary.Save();
            return run;
        }

        [Fact]
        public void EquipmentUtilizationLayerBandsEachTestSiteByLoadOverCapacity()
        {
            var layer = EquipmentUtilizationMapLayer.New();
            layer.Layer = MapLayer.New();
            layer.TestType = _cd4;
            layer.Save();

            var sites = new EquipmentUtilizationLayerViewModel(layer).SitesInfo.ToDictionary(s => s.Name);

            // 24 of 120 is exactly 20 %, 192 of 240 exactly 80 %: the lower edges of their bands.
            Assert.Equal(new[] { "Lab A", "Lab B", "Lab D" }, sites.Keys.OrderBy(n => n));
            Assert.Equal((24d, 120d, 20d, EquipmentUtilizationReportCategory.Low), (sites["Lab A"].CurrentLoad, sites["Lab A"].TotalMaxThroughput, sites["Lab A"].Utilization, sites["Lab A"].Category));
            Assert.Equal((192d, 240d, EquipmentUtilizationReportCategory.VeryHigh), (sites["Lab B"].CurrentLoad, sites["Lab B"].TotalMaxThroughput, sites["Lab B"].Category));
            Assert.Equal((0d, EquipmentUtilizationReportCategory.VeryLow), (sites["Lab D"].Utilization, sites["Lab D"].Category));
            Assert.Equal(new[] { _clinic1 }, sites["Lab A"].AssignedSites);
            // Without a test type every linkage counts: lab B also serves clinic 1.
            var labB = SimpleIoc.Default.GetInstance<IEquipmentUtilizationService>().GetSitesInfo((TestType)null).Single(s => s.Name == "Lab B");
            Assert.Equal((2, 216d), (labB.AssignedSites.Length, labB.CurrentLoad));
        }

        [Fact]
        public void EquipmentUtilizationOfARunBandsItsStoredTestSitesOfTheTestType()
        {
            var service = SimpleIoc.Default.GetInstance<IEquipmentUtilizationService>();

            var sites = service.GetSitesInfo(NewRun(), _cd4);

            Assert.Equal(new[] { ("Lab A", 30d, EquipmentUtilizationReportCategory.Low), ("Lab B", 70d, EquipmentUtilizationReportCategory.High) },
                sites.Select(s => (s.Name, s.Utilization, s.Category)).OrderBy(s => s.Name));
        }

        [Fact]
        public void EqaPerformanceLayerAveragesTheNewestScorePerSampleAgainstThePassingThreshold()
        {
            SeedResults();
            // A link without a test site supports no test site.
            NewLinkage(_cd4, _labD, null);
            var layer = EQAPerformanceMapLayer.New();
            layer.Layer = MapLayer.New();
            layer.TestType = _cd4;
            layer.Save();

            var sites = new EQAPerformanceLayerViewModel(layer).SitesInfo;

            // Lab A's average equals the threshold and passes; lab C has no position.
            Assert.Equal(new[]
                {
                    ("Lab A", (double?)80, EQAPerformanceReportPassCategory.Passed, 20d),
                    ("Lab B", 0, EQAPerformanceReportPassCategory.Failed, 80),
                    ("Lab D", null, EQAPerformanceReportPassCategory.NotAvailable, 0)
                },
                sites.Select(s => (s.Name, s.AverageScore, s.Category, s.Utilization)).OrderBy(s => s.Name));
            Assert.Equal(_labA, sites.Single(s => s.Name == "Lab A").CommandParameter);
        }

        [Fact]
        public void HivPatientsReportSizesMarkersByPatientsInTenPercentSteps()
        {
            // The map layer that calls the service declares a WPF brush, so it cannot load here.
            var service = new HIVPatientsDistributionService();
            Assert.Empty(service.GetSitesInfo(PatientsType.PregnantWomen));
            var clinic3 = NewSite("Clinic 3", 2);
            clinic3.PatientsOnTreatment = 22;
            clinic3.Save();
            _labA.PregnantWomen = 50;
            _labA.Save();
            _labB.PregnantWomen = 100;
            _labB.Save();

            var treated = service.GetSitesInfo(PatientsType.Treatment);

            // 12 to 48 patients span sizes 10 to 36; 22 lies 28 % along and is drawn at 30 %.
            Assert.Equal(new[] { ("Clinic 1", 12d, 10d, 26), ("Clinic 2", 48, 36, 0), ("Clinic 3", 22, 17.8, 18) },
                treated.Select(s => (s.Name, s.Patients, Math.Round(s.Size, 6), s.ZIndex)).OrderBy(s => s.Name));
            Assert.Equal(0.3, treated.Single(s => s.Name == "Clinic 3").RelativeSize, 6);
            // Half the largest count starts at half the largest size.
            Assert.Equal(new[] { 18d, 36 }, service.GetSitesInfo(PatientsType.PregnantWomen).Select(s => s.Size).OrderBy(s => s));
            // One count only: the smallest marker, at the base colour.
            Assert.Equal((10d, 0d), service.GetSitesInfo(PatientsType.PreTreatment).Select(s => (s.Size, s.RelativeSize)).Single());
            Assert.Throws<NotImplementedException>(() => service.GetSitesInfo((PatientsType)3));
        }

        private static string[] Compare(INetworkTotals totals1, INetworkTotals totals2)
        {
            return new OutputReportService().CompareTotals(totals1, totals2)
                .Select(i => string.Join("|", i.Metric, i.Item1Value, i.Item2Value, i.IsItem1Better, i.Difference)).ToArray();
        }

        [Fact]
        public void OutputReportComparesTheCurrentNetworkWithARunMetricByMetric()
        {
            var run = NewRun();
            var current = new CurrentNetworkTotalsViewModel();
            current.Calculate(_cd4);
            var optimized = new OptimizationNetworkTotalsViewModel(run);
            optimized.Calculate(_cd4);

            // Each CD4 link spans one degree of the equator: 133.472 km with the circuity of 1.2,
            // 3h 20m at 40 km/h. Two of six sites are covered; labs A, B, D are 20, 80, 0 % used.
            // The run's range takes its CD4 test sites only, not EID's.
            Assert.Equal(new[]
                {
                    "Total Distance|266.94|200.00|False|-25.08 %",
                    "Average Distance|133.47|100.00|False|-25.08 %",
                    "Total Time|6h 40m |8h|True|+20.00 %",
                    "Average Time|3h 20m |4h|True|+20.00 %",
                    "Utilization Range|0.00 % - 80.00 %|30.00 % - 70.00 %|False|",
                    "Average Utilization|33.33 %|45.00 %|False|+35.00 %",
                    "Coverage|33.33 %|50.00 %|False|+50.00 %",
                    "Unassigned Sites|4|4||+0.00 %"
                },
                Compare(current, optimized));
            // A test type without links or test sites: no averages nor range, and a change from
            // zero counts as 100 %.
            current.Calculate(NewTestType("Viral Load", 50));
            Assert.Equal(new[] { "Total Distance|0.00|200.00|True|+100.00 %", "Average Time||4h|True|+100.00 %", "Utilization Range|0.00 % - 0.00 %|30.00 % - 70.00 %|False|" },
                Compare(current, optimized).Where(i => i.StartsWith("Total Distance") || i.StartsWith("Average Time") || i.StartsWith("Utilization Range")));
            // The map comparison matches links by the codes at both ends (the map layers
            // themselves declare WPF brushes and cannot load here).
            var common = NetworkLayerComparer.Compare(ReferralLinkage.List().Where(l => l.TestType.Equals(_cd4)).ToList<ISiteLinkage>(), run.Results.ToList<ISiteLinkage>());
            Assert.Equal(new[] { "Clinic 1>Lab A" }, common.Select(l => l.Site.Code + ">" + l.TestSite.Code));
            // Lab D's CD4 and EID links without a test site match the run's unassigned lab D, once.
            NewLinkage(_cd4, _labD, null);
            NewLinkage(_eid, _labD, null);
            common = NetworkLayerComparer.Compare(ReferralLinkage.List().ToList<ISiteLinkage>(), run.Results.ToList<ISiteLinkage>());
            Assert.Equal(new[] { "Clinic 1>Lab A", "Lab D>" }, common.Select(l => l.Site.Code + ">" + l.TestSite?.Code));
        }

        [Fact]
        public void CurrentNetworkTimeUnderMilesTakesTheSpeedInMilesPerHour()
        {
            var current = new CurrentNetworkTotalsViewModel();
            current.Calculate(_cd4);
            var underKilometers = (current.TotalTime, current.AverageTime);
            var settings = SimpleIoc.Default.GetInstance<ISettingsManager>();
            settings.Optimization_UnitsOfMeasure = UnitsOfMeasure.Miles;
            // 40 km/h in mph; the distances stay in km.
            settings.Optimization_DefaultTransportationSpeed = 24.855;

            current.Calculate(_cd4);

            Assert.Equal(("6h 40m ", "3h 20m "), underKilometers);
            Assert.Equal(underKilometers, (current.TotalTime, current.AverageTime));
        }

        [Fact]
        public void TestSitesDistributionChartCountsTheSitesOfEachTestType()
        {
            var chart = new TestSitesDistributionChartViewModel();

            Assert.Equal(new[] { ("CD4", 4), ("Viral Load", 0), ("EID", 0) }, chart.EqaSiteCounts.Select(c => (c.TestType, c.SitesCount)));
            Assert.Equal(12, chart.MaximumY);
        }

        [Fact]
        public void PeriodEqaChartAveragesEachSiteOverThePeriodAndCountsPassedFailedAndMissing()
        {
            SeedResults();

            var chart = new PeriodEqaPerfomananceChartViewModel();

            Assert.Equal(new[] { "", "S1", "S2" }, chart.Samples);
            // A zero score is lifted to show above a pass; a missing one gets a full bar.
            Assert.Equal(new[] { ("Lab A", 0d, 70d, 0d), ("Lab B", 0, 0.2, 0), ("Lab C", 100, 0, 0), ("Lab D", 0, 0, 100) },
                chart.Scores.Select(s => (s.SiteName, s.PassedScore, s.FailedScore, s.NotAvailableScore)));
            Assert.Equal((1, 2, 1), (chart.ScoresPassed, chart.ScoresFailed, chart.ScoresNotAvailable));
            // A saved site resets the region to all regions, and the chart follows.
            _labA.AdministrativeRegion = "North";
            _labA.Save();
            chart.SelectedRegion = "North";
            Assert.Single(chart.Scores);
            _clinic1.Save();
            Assert.Equal(4, chart.Scores.Count);
        }

        [Fact]
        public void SiteEqaChartPlotsTheLowestScoreOfEachDateInDateOrder()
        {
            SeedResults();
            var chart = new SiteEqaPerformanceChartViewModel();

            chart.SelectedSite = _labA;

            Assert.Equal(new[] { DateTime.Today.AddDays(-2), DateTime.Today }.Select(d => d.ToString("MM/dd/yyyy")), chart.Labels);
            Assert.Equal(new[] { (0d, 50d), (1, 70) }, chart.Scores.Select(p => (p.X, p.Y)));
            Assert.Equal((-1d, 3d), (chart.AbsoluteMinimumX, chart.AbsoluteMaximumX));
            // A saved result resets the sample to all samples, and the chart follows.
            chart.SelectedSample = "S2";
            NewResult(_labB, _cd4, "S3", 60);
            Assert.Equal(2, chart.Scores.Count);
            chart.SelectedSite = _labD;
            Assert.Equal(new[] { (0d, 0d) }, chart.Scores.Select(p => (p.X, p.Y)));
        }

        [Fact]
        public void HrResourcesChartComparesAverageStaffWithTheLevelRequirements()
        {
            var level1 = FacilityLevel.New();
            level1.Name = "Level 1";
            var level2 = FacilityLevel.New();
            level2.Name = "Level 2";
            foreach (var (level, labAssistants, labTechnicians) in new[] { (level1, 3, 2), (level2, 1, 0) })
            {
                var requirement = CountryHrRequirement.New();
                requirement.FacilityLevel = level;
                requirement.LabAssistant = labAssistants;
                requirement.LabTechnician = labTechnicians;
                requirement.Save();
            }
            foreach (var (site, labAssistants, labTechnicians) in new[] { (_labA, 2, 0), (_labB, 3, 1) })
            {
                site.FacilityLevel = level1;
                site.LabAssistant = labAssistants;
                site.LabTechnician = labTechnicians;
                site.Save();
            }

            var chart = new HrResourcesChartViewModel();

            // Level 1 averages 2.5 assistants and 0.5 technicians; level 2 has no sites.
            Assert.Equal(new[] { ("Level 1", 3d, 5d), ("Level 2", 0, 0) }, chart.HrResources.Select(r => (r.Label, r.Available, r.Required)));
            Assert.Equal(13, chart.MaximumY);
            chart.SelectedFacilityLevel = level1;
            Assert.Equal(new[] { ("Lab Assistant", 2d, 3d), ("Lab Technician", 0, 2) },
                chart.HrResources.Where(r => r.Label == "Lab Assistant" || r.Label == "Lab Technician").Select(r => (r.Label, r.Available, r.Required)));
            chart.SelectedSite = _labB;
            Assert.Equal(3, chart.HrResources.Single(r => r.Label == "Lab Assistant").Available);
            // The chart stays subscribed to every later site save; back on all levels, it no longer
            // reads this test's sites.
            chart.SelectedFacilityLevel = chart.FacilityLevels.First();
        }
    }
}
