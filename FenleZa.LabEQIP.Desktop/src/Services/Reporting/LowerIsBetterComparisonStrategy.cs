/*
 * Compares two metric values where the smaller one wins. It returns true if the first is smaller,
 * false if it is larger, and null if they are equal or either is NaN.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Reporting {
    public class LowerIsBetterComparisonStrategy : IOutputReportMetricComparisonStrategy {
        
        public bool? IsItem1Better(double value1, double value2) {
            if (value1 > value2) return false;
            if (value1 < value2) return true;
            return null;
        }
}
}
