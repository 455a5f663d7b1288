/*
 * Builds per-site EQA performance marker info for one test type.
 */
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.Services.Reporting
{
	public interface IEQAPerformanceService
	{
		EQAPerformanceReportSiteMarkerInfo[] GetSitesInfo(TestType testType);
    }
}
