/*
 * Links one site's equipment utilization report data with the GMap.NET marker that draws it on the
 * map, so code holding either can reach the other.
 */
using GMap.NET.WindowsPresentation;
using FenleZa.LabEQIP.Desktop.Services.Reporting;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync.EquipmentUtilizationLayer
{
    public class GMapEquipmentUtilizationMarker
    {
        public GMapEquipmentUtilizationMarker(EquipmentUtilizationReportSiteMarkerInfo site, GMapMarker marker)
        {
            Site = site;
            Marker = marker;
        }

        public EquipmentUtilizationReportSiteMarkerInfo Site { get; set; }

        public GMapMarker Marker { get; set; }
    }
}
