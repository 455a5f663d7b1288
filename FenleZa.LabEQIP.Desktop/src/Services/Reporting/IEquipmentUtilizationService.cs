/*
 * Builds per-site equipment utilization marker info for a test type, either from current data or
 * from a given optimization run.
 */
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Desktop.Services.Reporting
{
	public interface IEquipmentUtilizationService
	{
		EquipmentUtilizationReportSiteMarkerInfo[] GetSitesInfo(TestType testType);
		EquipmentUtilizationReportSiteMarkerInfo[] GetSitesInfo(OptimizationRun run, TestType testType);
    }
}
