/*
 * Maps the utilization and throughput of one test site for one test type within a run to the
 * OptimizationTestSitesInfo table. OptimizationSummary builds its UtilizationRange, the min-max
 * pair defined here, from these Utilization values. The display properties read straight through
 * the prefetched TestSite and OptimizationRun links.
 */
using System;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
    [MapTo("OptimizationTestSitesInfo")]
    public abstract class OptimizationTestSitesInfo : EntityBase<OptimizationTestSitesInfo>
    {
        [ManyToOne(LocalKey = "SiteId", ForeignKey = "Id"), Prefetch]
        public abstract OptimizationSite TestSite { get; set; }

        /// <summary>
        /// SiteId is the raw key behind the TestSite link.
        /// </summary>
        public abstract int SiteId { get; set; }
        public abstract string TestType { get; set; }
        public abstract double Utilization { get; set; }
        public abstract long MaxThroughput { get; set; }
        public abstract long CurrentThroughput { get; set; }

        [ManyToOne(LocalKey = "OptimizationRunId", ForeignKey = "Id"), Prefetch]
        public abstract OptimizationRun OptimizationRun { get; set; }

        #region Dynamic Properties

        public string TestSiteName
        {
            // These getters have no null check, so TestSite and OptimizationRun must be linked
            // before they are read.
            get { return TestSite.Name; }
        }

        public string TestSiteCode
        {
            get { return TestSite.Code; }
        }

        public double? TestSiteLatitude
        {
            get { return TestSite.Latitude; }
        }

        public double? TestSiteLongitude
        {
            get { return TestSite.Longitude; }
        }

        public string RunName
        {
            get { return OptimizationRun.Name; }
        }

        public DateTime RunTimestamp
        {
            get { return OptimizationRun.Timestamp; }
        }

        #endregion
    }

    public class UtilizationRange
    {
        /// <summary>
        /// The percent sign sits outside the format item, so it is literal text and the value is
        /// not multiplied by 100; 12.5 prints as 12.50 %.
        /// </summary>
        private const string PERCENT_FORMAT = "{0:#,###,##0.00} %";

        public double Min { get; set; }
        public double Max { get; set; }

        public override string ToString()
        {
            // Group and decimal separators follow the current culture; under en-US, Min 12.5 and
            // Max 1234.567 give 12.50 % - 1,234.57 %.
            return string.Format(PERCENT_FORMAT, Min) + " - " + string.Format(PERCENT_FORMAT, Max);
        }
    }
}
