/*
 * Builds map marker data for an external quality assessment performance report. For each geocoded
 * test site of the given test type, it averages the latest score per sample, sorts the site into a
 * pass category against the test type's threshold, and asks the calculations service for
 * utilization. Referral linkages and equipment are read from the master data cache once in the
 * constructor and reused by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.Services.Reporting
{
    public class EQAPerformanceService : IEQAPerformanceService
    {
        readonly IMasterDataCache _masterDataCache;
        readonly ICalculations _calculations;
        readonly IList<ReferralLinkage> _linkages;
        readonly IList<Equipment> _equipments;

        public EQAPerformanceService(IMasterDataCache masterDataCache, ICalculations calculations)
        {
            _masterDataCache = masterDataCache;
            _calculations = calculations;
            // Read once at construction; GetSitesInfo filters these stored lists instead of
            // querying the cache again.
            _linkages = _masterDataCache.GetFor<ReferralLinkage>();
            _equipments = masterDataCache.GetFor<Equipment>();
        }

        public EQAPerformanceReportSiteMarkerInfo[] GetSitesInfo(TestType testType)
        {
            var lst = new List<EQAPerformanceReportSiteMarkerInfo>();
            var testSites = 
                _masterDataCache.GetFor<TestSitesInfo>().Where(t => t.TestType.Equals(testType));
            // Only geocoded sites are kept, because the marker reads Latitude.Value and
            // Longitude.Value below.
            foreach (var tsi in testSites.Where(t => t.Site.IsGeocoded))
            {
                var results = tsi.Site.EqaResults.Where(o => o.TestType.Equals(testType));
                if (!results.Any())
                    continue;
                // Sorting newest first and then grouping by sample keeps the first item of each
                // group, which is the newest result. For example, a sample with two results keeps
                // only the newer one.
                var lastResults = results.OrderByDescending(o => o.Date)
                                         .GroupBy(o => o.Sample)
                                         .Select(g => g.FirstOrDefault()).Where(g=>g!=null).ToList();
                // Null scores are ignored by Average; if all are null the average is null, giving
                // NotAvailable.
                var avg = lastResults.Select(g => g.Score).DefaultIfEmpty(null).Average();
                // Supporting labs are the referring sites of linkages that point to this test site
                // for the same test type.
                var supportingLabs =
                    _linkages.Where(
                        l =>
                        tsi.Site.Equals(l.TestSiteModel) &&
                        l.TestType.Equals(testType)).Select(l => l.SiteModel).ToArray();

                // Equipment that matches any of the site's primary, secondary or tertiary
                // equipment.
                var supportingEquipments = _equipments.Where(
                    e =>
                    e.Equals(tsi.PrimaryEquip) ||
                    e.Equals(tsi.SecondaryEquip) ||
                    e.Equals(tsi.TertiaryEquip)).ToArray();
                // Category rules: a null average gives NotAvailable, an average at or above
                // PassingThreshold gives Passed, and anything lower gives Failed. With a threshold
                // of 80, an average of 80 passes and 79.9 fails.
                var info = new EQAPerformanceReportSiteMarkerInfo
                {
                    Name = tsi.Site.Name,
                    Latitude = tsi.Site.Latitude.Value,
                    Longitude = tsi.Site.Longitude.Value,
                    AverageScore = avg,
                    Category = (!avg.HasValue)?EQAPerformanceReportPassCategory.NotAvailable:
                        (avg >= testType.PassingThreshold? (avg.HasValue?EQAPerformanceReportPassCategory.Passed : EQAPerformanceReportPassCategory.Failed) : EQAPerformanceReportPassCategory.Failed),
                    CommandParameter = tsi.Site,
                    Utilization = _calculations.GetTestSiteUtilization(testType, tsi.MonthUsage, supportingLabs, supportingEquipments),
                };

                lst.Add(info);
            }
            return lst.ToArray();
        }
    }
}
