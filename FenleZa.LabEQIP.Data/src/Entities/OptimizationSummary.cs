/*
 * Maps one summary row of an optimization run to the OptimizationSummary table: total and average
 * distance, time and utilization, coverage and the count of unassigned sites. Distances are held
 * in kilometres with miles views on top. UtilizationRange is computed, not stored. A summary with
 * a test type scans the run's OptimizationTestSitesInfos, while one without a test type combines
 * the ranges of the run's other summaries.
 */
using System;
using System.Linq;
using FenleZa.LabEQIP.Common;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
    [MapTo("OptimizationSummary")]
    public abstract class OptimizationSummary : EntityBase<OptimizationSummary>
    {
        /// <summary>
        /// This link is declared OneToOne, while the other entities reach their run through
        /// ManyToOne on the same OptimizationRunId key.
        /// </summary>
        [OneToOne(LocalKey = "OptimizationRunId", ForeignKey = "Id"), Prefetch]
        public abstract OptimizationRun OptimizationRun { get; set; }


        public abstract string TestType { get; set; }
        public abstract double TotalDistance { get; set; }
        public abstract double AverageDistance { get; set; }
        public abstract string TotalTime { get; set; }
        public abstract string AverageTime { get; set; }
        public abstract double TotalUtilization { get; set; }
        public abstract double AverageUtilization { get; set; }
        public abstract double Coverage { get; set; }
        public abstract int UnassignedSites { get; set; }

        #region Dynamic Properties

        /// <summary>
        /// Reads through OptimizationRun with no null check.
        /// </summary>
        public string OptimizationRunName
        {
            get { return OptimizationRun.Name; }
        }

        public double TotalDistanceInMiles
        {
            get
            {
                // Converts kilometres to miles rounded to three decimals; the setter stores the
                // unrounded product.
                return Math.Round(this.TotalDistance / UniversalConsts.KmInMile, 3);
            }

            set
            {
                TotalDistance = value * UniversalConsts.KmInMile;
            }
        }

        public double AverageDistanceInMiles
        {
            get
            {
                return Math.Round(this.AverageDistance / UniversalConsts.KmInMile, 3);
            }

            set
            {
                AverageDistance = value * UniversalConsts.KmInMile;
            }
        }

        public UtilizationRange UtilizationRange
        {
            get
            {
                var run = OptimizationRun;
                // A summary with a test type reports the min and max utilization over the run's site
                // infos of that test type; DefaultIfEmpty makes an empty one yield 0 - 0.
                if (!string.IsNullOrEmpty(TestType))
                {
                    // TestType is matched with string ==, an ordinal case-sensitive comparison, so
                    // "A" and "a" are different types; infos with utilization 12.5 and 40 give a
                    // range of 12.5 to 40.
                    var values = run.OptimizationTestSitesInfos.Where(s => s.TestType == TestType).Select(s => s.Utilization);
                    var min = values.DefaultIfEmpty(0).Min();
                    var max = values.DefaultIfEmpty(0).Max();

                    return new UtilizationRange
                    {
                        Min = min,
                        Max = max
                    };
                }
                else
                {
                    // Excludes this summary by Id so the overall range comes from the others;
                    // ranges of 10 to 80 and 5 to 60 give 5 to 80. These Min and Max calls have no
                    // DefaultIfEmpty, so the run needs at least one other summary.
                    var summaries = run.OptimizationSummaries.Where(s => s.Id != this.Id);

                    return new UtilizationRange
                    {
                        Min = summaries.Min(s => s.UtilizationRange.Min),
                        Max = summaries.Max(s => s.UtilizationRange.Max)
                    };
                }
            }
        }

        #endregion
    }
}
