/*
 * Builds per-site marker info for the selected patients type.
 */
using FenleZa.LabEQIP.Data.Entities.MapLayers;

namespace FenleZa.LabEQIP.Desktop.Services.Reporting
{
	public interface IHIVPatientsDistributionService
	{
		HIVPatientReportSiteMarkerInfo[] GetSitesInfo(PatientsType patientsType);
    }
}
