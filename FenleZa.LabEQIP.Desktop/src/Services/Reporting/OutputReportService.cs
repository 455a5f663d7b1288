/*
 * Builds a side-by-side comparison of two networks' totals, one row per metric in a fixed order.
 * Each row holds both values formatted for display and a signed percentage change from the first
 * to the second. It also holds whether the first is better, as decided by a per-metric strategy,
 * where null means neither is better. Times arrive as strings and are compared in ticks. The
 * utilization range has no difference and is judged only by its minimum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Validation.Converters;
using FenleZa.LabEQIP.Desktop.ViewModel.OutputReport;

namespace FenleZa.LabEQIP.Desktop.Services.Reporting {
    /// <summary>
    /// One comparison row. The values and the difference are display strings.
    /// </summary>
    public class OutputReportComparisonItem {

        public string Metric { get; set; }

        public string Item1Value { get; set; }

        public string Item2Value { get; set; }

        public bool? IsItem1Better { get; set; }

        public string Difference { get; set; }
    }
        
    public class OutputReportService : IOutputReportService {

        private const string INTEGER_FORMAT = "{0:#,###,##0}";

        private const string DOUBLE_FORMAT = "{0:#,###,##0.00}";

        private const string PERCENT_FORMAT = "{0:#,###,##0.00} %";

        /// <summary>
        /// The first section formats zero and positive values with a plus sign, and the second
        /// formats negatives. For example, 12.5 gives "+12.50 %", 0 gives "+0.00 %", and -3 gives
        /// "-3.00 %".
        /// </summary>
        private const string DIFFERENCE_FORMAT = "{0:+#,###,##0.00;-#,###,##0.00} %";

        public OutputReportComparisonItem[] CompareTotals(INetworkTotals totals1, INetworkTotals totals2) {
            
            return new List<OutputReportComparisonItem>{
                    CompareDoubles("Total Distance", totals1.TotalDistance, totals2.TotalDistance, DOUBLE_FORMAT, new LowerIsBetterComparisonStrategy()),
                    CompareDoubles("Average Distance", totals1.AverageDistance, totals2.AverageDistance, DOUBLE_FORMAT, new LowerIsBetterComparisonStrategy()),
                    CompareTimespans("Total Time", totals1.TotalTime, totals2.TotalTime, new LowerIsBetterComparisonStrategy()),
                    CompareTimespans("Average Time", totals1.AverageTime, totals2.AverageTime, new LowerIsBetterComparisonStrategy()),
                    CompareRanges("Utilization Range", totals1.UtilizationRange, totals2.UtilizationRange),
                    CompareDoubles("Average Utilization", totals1.AverageUtilization, totals2.AverageUtilization, PERCENT_FORMAT, new UtilizationComparisonStrategy()),
                    CompareDoubles("Coverage", totals1.Coverage, totals2.Coverage, PERCENT_FORMAT, new HigherIsBetterComparisonStrategy()),
                    CompareDoubles("Unassigned Sites", totals1.UnassignedSites, totals2.UnassignedSites, INTEGER_FORMAT, new LowerIsBetterComparisonStrategy())
            }.ToArray();
        }

        private OutputReportComparisonItem CompareRanges(string title, UtilizationRange value1, UtilizationRange value2) {
            var comparisonItem = new OutputReportComparisonItem {
                Metric = title,
                Item1Value = value1.ToString(),
                Item2Value = value2.ToString(),
                Difference = string.Empty
            };

            // A higher minimum utilization counts as better. Equal minimums give null, whatever
            // the maxima are.
            comparisonItem.IsItem1Better = (value1.Min != value2.Min) ? value1.Min > value2.Min : (bool?)null;
                
            return comparisonItem;
        }

        private OutputReportComparisonItem CompareDoubles(string title, double value1, double value2, string format, IOutputReportMetricComparisonStrategy comparisonStrategy) {
            
            return new OutputReportComparisonItem {
                Metric = title,
                Item1Value = string.Format(format, value1),
                Item2Value = string.Format(format, value2),
                Difference = string.Format(DIFFERENCE_FORMAT, CalculateDifferenceInPercents(value1, value2)),
                IsItem1Better = comparisonStrategy.IsItem1Better(value1, value2)
            };
        }

        private OutputReportComparisonItem CompareTimespans(string title, string value1, string value2, IOutputReportMetricComparisonStrategy comparisonStrategy) {
            // Both strings are parsed with TimeSpanConverter. The difference and the winner are
            // computed from ticks, while the rows show the original strings unchanged.
            long value1InTicks = TimeSpanConverter.ConvertToTimeSpan(value1).Ticks;
            long value2InTicks = TimeSpanConverter.ConvertToTimeSpan(value2).Ticks;
            
            return new OutputReportComparisonItem {
                Metric = title,
                Item1Value = value1,
                Item2Value = value2,
                Difference = string.Format(DIFFERENCE_FORMAT, CalculateDifferenceInPercents(value1InTicks, value2InTicks)),
                IsItem1Better = comparisonStrategy.IsItem1Better(value1InTicks, value2InTicks)
            };
        }

        /// <summary>
        /// Change relative to the first value. For example, 80 to 100 gives 25, and 100 to 80 gives
        /// -20. When both values are zero the result is 0. When the first is zero and the second is
        /// nonzero, the result is 100 instead of a division by zero, even if the second is
        /// negative.
        /// </summary>
        private double CalculateDifferenceInPercents(double value1, double value2) {
            if (value1 == 0 && value2 == 0) return 0;
            else if(value1 == 0 && value2 != 0) return 100;
            return (value2 - value1) / value1 * 100;
        }
    }
}
