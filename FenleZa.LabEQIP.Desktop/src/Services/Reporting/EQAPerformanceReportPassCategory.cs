/*
 * Per-site EQA outcome: passed, failed, or no data available.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Reporting
{
	public enum EQAPerformanceReportPassCategory
	{
		Passed,
		Failed,
		NotAvailable
	}
}
