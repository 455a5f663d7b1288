/*
 * Ranks two utilization percentages by how far each lies from 50, the smaller distance winning.
 */
using System;

namespace FenleZa.LabEQIP.Desktop.Services.Reporting {
    public class UtilizationComparisonStrategy : IOutputReportMetricComparisonStrategy {
        
        public bool? IsItem1Better(double value1, double value2) {
            // Utilization closest to 50 counts as better, e.g. 45 beats 70.
            double value1Diff = Math.Abs(value1 - 50.0);
            double value2Diff = Math.Abs(value2 - 50.0);
            if (value1Diff > value2Diff) return false;
            if (value1Diff < value2Diff) return true;
            // Values equally far from 50, such as 40 and 60, tie and give null.
            return null;
        }
    }
}
