/*
 * Compares two networks' totals and returns an array of comparison items.
 */
using FenleZa.LabEQIP.Desktop.ViewModel.OutputReport;
using CommonServiceLocator;

namespace FenleZa.LabEQIP.Desktop.Services.Reporting
{
	public interface IOutputReportService
	{
		OutputReportComparisonItem[] CompareTotals(INetworkTotals totals1, INetworkTotals totals2);
	}
}
