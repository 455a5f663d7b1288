/*
 * Links one site's performance report marker data with the GMap.NET marker that draws it, so code
 * holding either can reach the other.
 */
using GMap.NET.WindowsPresentation;
using FenleZa.LabEQIP.Desktop.Services.Reporting;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync.EQAPerformanceLayer
{
    public class GMapEQAPerformanceMarker
    {
        public GMapEQAPerformanceMarker(EQAPerformanceReportSiteMarkerInfo site, GMapMarker marker)
        {
            Site = site;
            Marker = marker;
        }

        public EQAPerformanceReportSiteMarkerInfo Site { get; set; }

        public GMapMarker Marker { get; set; }
    }
}
