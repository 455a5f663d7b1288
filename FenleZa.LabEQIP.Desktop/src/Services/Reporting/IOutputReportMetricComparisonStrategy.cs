/*
 * Compares two metric values; the nullable result allows for neither one being better.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Reporting
{
    interface IOutputReportMetricComparisonStrategy
    {
	    bool? IsItem1Better(double value1, double value2);
    }
}
