/*
 * Builds equipment utilization map markers for test sites, either live from the database or from a
 * stored optimization run. For live data, GetSitesInfo runs SQL for non-excluded test sites and
 * for referral linkages. It then fills each marker from the equipment, sites and test types cached
 * at construction. ICalculations supplies the assigned sites' load, the total maximum throughput
 * and the utilization, and GetCategory maps utilization to one of five bands. The run overload
 * instead copies figures already stored on the run's test site records.
 */
using System.Collections.Generic;
using System.Linq;
using FenleZa.LabEQIP.Data.Entities;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.Services.Reporting {
    /// <summary>
    /// One ReferralLinkage row, linking a site to a test site by id.
    /// </summary>
    public class EquipmentUtilizationReportSitesLinkage {

        public int TestSiteId { get; set; }

        public int SiteId { get; set; }

    }

    /// <summary>
    /// Marker for one test site. The SQL columns fill its identity, location, monthly usage,
    /// equipment ids and test type. The load, throughput, utilization, assigned sites and category
    /// are set afterwards.
    /// </summary>
    public class EquipmentUtilizationReportSiteMarkerInfo {

        public int Id { get; set; }

        public string Name { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public int MonthUsage { get; set; }

        public int PrimaryEquipId { get; set; }

        public int? SecondaryEquipId { get; set; }

        public int? TertiaryEquipId { get; set; }

        public double CurrentLoad { get; set; }

        public double TotalMaxThroughput { get; set; }

        public double Utilization { get; set; }
        
        public int TestTypeId { get; set; }

        public FenleZa.LabEQIP.Data.Entities.Interfaces.ISite[] AssignedSites { get; set; }

        public EquipmentUtilizationReportCategory Category { get; set; }
    }

    public class EquipmentUtilizationService : IEquipmentUtilizationService {

        private readonly ICalculations _calculations;

        private readonly IList<Equipment> _equipments;

        private readonly IList<Site> _sites;

        private readonly IList<TestType> _testTypes;



        /// <summary>
        /// The three lists are taken from the cache once and reused on every call.
        /// </summary>
        public EquipmentUtilizationService(IMasterDataCache masterDataCache, ICalculations calculations) {
            _calculations = calculations;
            _equipments = masterDataCache.GetFor<Equipment>();
            _sites = masterDataCache.GetFor<Site>();
            _testTypes = masterDataCache.GetFor<TestType>();
        }

        public EquipmentUtilizationReportSiteMarkerInfo[] GetSitesInfo(TestType testType) {
            
            EquipmentUtilizationReportSiteMarkerInfo[] testSites;
            EquipmentUtilizationReportSitesLinkage[] linkages;

            // A null or unsaved test type means all test types are included. Otherwise both
            // queries are filtered by its Id, which is formatted directly into the SQL text.
            if (testType == null || testType.IsNew) {
                testSites = CSDatabase.RunQuery<EquipmentUtilizationReportSiteMarkerInfo>(string.Format(
                    "SELECT Site.Id, Site.Name, Site.Latitude, Site.Longitude, TestSitesInfo.MonthUsage, TestSitesInfo.PrimaryEquipId, TestSitesInfo.SecondaryEquipId, TestSitesInfo.TertiaryEquipId, TestSitesInfo.TestTypeId FROM Site JOIN TestSitesInfo ON (Site.Id = TestSitesInfo.SiteId AND TestSitesInfo.IsExcluded = 0)"));
                linkages = CSDatabase.RunQuery<EquipmentUtilizationReportSitesLinkage>(string.Format(
                    "SELECT TestSiteId, SiteId FROM ReferralLinkage"));
            } else {
                testSites = CSDatabase.RunQuery<EquipmentUtilizationReportSiteMarkerInfo>(string.Format(
                    "SELECT Site.Id, Site.Name, Site.Latitude, Site.Longitude, TestSitesInfo.MonthUsage, TestSitesInfo.PrimaryEquipId, TestSitesInfo.SecondaryEquipId, TestSitesInfo.TertiaryEquipId, TestSitesInfo.TestTypeId FROM Site JOIN TestSitesInfo ON (Site.Id = TestSitesInfo.SiteId AND TestSitesInfo.IsExcluded = 0 AND TestSitesInfo.TestTypeId = {0})", testType.Id));
                linkages = CSDatabase.RunQuery<EquipmentUtilizationReportSitesLinkage>(string.Format(
                    "SELECT TestSiteId, SiteId FROM ReferralLinkage WHERE TestTypeId = {0}", testType.Id));
            }

            if (testSites.Any()) {
                for (int j = 0; j < testSites.Length; j++) {
                    var testSite = testSites[j];
                    // Equipment is matched on any of the three ids. A null secondary or tertiary
                    // id matches nothing, and each cached item is tested once, so duplicate ids do
                    // not yield duplicates.
                    var equipments = _equipments.Where(e => e.Id == testSite.PrimaryEquipId ||
                                        e.Id == testSite.SecondaryEquipId ||
                                        e.Id == testSite.TertiaryEquipId).ToArray();
                    // Keeps the cached sites that have a linkage to this test site. For each
                    // cached site, all linkages are scanned. With no linkages, the test site has
                    // no assigned sites.
                    var sites = _sites.Where(s => linkages.Any(l => l.SiteId == s.Id && l.TestSiteId == testSite.Id)).ToArray();
                    testSite.AssignedSites = sites;
                    // Uses the row's own test type, which matters when all types were queried. The
                    // result is null if that id is not in the cache.
                    var siteTestType = _testTypes.FirstOrDefault(t => t.Id == testSite.TestTypeId);
                    // Load and throughput must be set before utilization, which is computed from
                    // both. The category is derived last, from the utilization.
                    testSite.CurrentLoad = _calculations.GetTestSiteCurrentLoad(sites, siteTestType);
                    testSite.TotalMaxThroughput = _calculations.GetTestSiteTotalMaxThroughput(testSite.MonthUsage, equipments);
                    testSite.Utilization = _calculations.GetTestSiteUtilization(testSite.CurrentLoad, testSite.TotalMaxThroughput);
                    testSite.Category = GetCategory(testSite.Utilization);
                }
            }

            return testSites;
        }


        /// <summary>
        /// The bands are half-open. For example, 19.9 gives VeryLow, 20 gives Low, 59.99 gives
        /// Normal and 80 gives VeryHigh. NaN fails every comparison and ends up as VeryHigh.
        /// </summary>
        private EquipmentUtilizationReportCategory GetCategory(double percent) {

            if (percent < 20) return EquipmentUtilizationReportCategory.VeryLow;
            else if (percent >= 20 && percent < 40) return EquipmentUtilizationReportCategory.Low;
            else if (percent >= 40 && percent < 60) return EquipmentUtilizationReportCategory.Normal;
            else if (percent >= 60 && percent < 80) return EquipmentUtilizationReportCategory.High;
            else return EquipmentUtilizationReportCategory.VeryHigh;
        }

        /// <summary>
        /// Skips test sites that are not geocoded. When a test type is given, it also skips sites
        /// whose stored type name differs from testType.ToString(). Usage, equipment ids and
        /// assigned sites are left unset here.
        /// </summary>
        public EquipmentUtilizationReportSiteMarkerInfo[] GetSitesInfo(OptimizationRun run, TestType testType) {

            return run.OptimizationTestSitesInfos.
                Where(ts => (testType == null || ts.TestType == testType.ToString()) && ts.TestSite.IsGeocoded).Select(ts => 
                    new EquipmentUtilizationReportSiteMarkerInfo {
                        Id = ts.Id,
                        Name = ts.TestSiteName,
                        Latitude = ts.TestSiteLatitude.Value,
                        Longitude = ts.TestSiteLongitude.Value,
                        CurrentLoad = ts.CurrentThroughput,
                        TotalMaxThroughput = ts.MaxThroughput,
                        Utilization = ts.Utilization,
                        Category = GetCategory(ts.Utilization)
                    }
                 ).ToArray();
        }
    }
}
