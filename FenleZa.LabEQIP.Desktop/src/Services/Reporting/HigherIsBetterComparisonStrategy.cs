/*
 * Compares two metric values where the larger one wins. It returns true if the first is larger,
 * false if it is smaller, and null if they are equal or either is NaN.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Reporting {
    public class HigherIsBetterComparisonStrategy : IOutputReportMetricComparisonStrategy {

        public bool? IsItem1Better(double value1, double value2) {
            if (value1 > value2) return true;
            if (value1 < value2) return false;
            return null;
        }
    }
}
