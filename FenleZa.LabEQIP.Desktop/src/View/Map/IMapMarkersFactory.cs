/*
 * Creates GMap.NET markers for the report layers. Each HIV patient, equipment utilization or EQA
 * performance call turns one site's info into one marker. An output-report network yields a list
 * of markers, drawn against the result of comparing two networks.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using GMap.NET.WindowsPresentation;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Data.Entities.MapLayers;
using FenleZa.LabEQIP.Desktop.Services.Reporting;
using FenleZa.LabEQIP.Desktop.Services.ShpService;
using FenleZa.LabEQIP.Desktop.ViewModel.OutputReport;

namespace FenleZa.LabEQIP.Desktop.View.Map
{
	public interface IMapMarkersFactory
	{
		/// <summary>
		/// The base brush comes from the HIV patients layer's MarkerColor.
		/// </summary>
		GMapMarker GetHIVPatientsDistributionReportMarker(SolidColorBrush baseColor,
			HIVPatientReportSiteMarkerInfo site);

		GMapMarker GetEquipmentUtilizationReportMarker(EquipmentUtilizationReportSiteMarkerInfo site);
		GMapMarker GetEQAPerformanceReportMarker(EQAPerformanceReportSiteMarkerInfo site);
		List<GMapMarker> GetOutputReportMarkers(IOutputReportMapLayer networkLayer, NetworkLayerCompareResult compareResult);
	}
}
