/*
 * Pairs a view-model HIV patient distribution layer with the map markers built for it. Each marker
 * entry keeps the site record it represents next to the drawn marker, so a layer's markers can be
 * found and removed together. The constructor starts the marker list empty, and callers fill it.
 */
using System.Collections.Generic;
using GMap.NET.WindowsPresentation;
using FenleZa.LabEQIP.Desktop.Services.Reporting;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync.HIVPatientsDistributionLayer
{
    public class GMapHIVPatientsDistributionLayer
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public GMapHIVPatientsDistributionLayer(IHIVPatientsDistributionLayer layer)
        {
            HIVPatientsDistributionLayer = layer;
            Markers = new List<GMapHIVPatientsDistributionMarker>();
        }

        public IHIVPatientsDistributionLayer HIVPatientsDistributionLayer { get; set; }

        public List<GMapHIVPatientsDistributionMarker> Markers { get; set; }
    }

    public class GMapHIVPatientsDistributionMarker
    {
        public GMapHIVPatientsDistributionMarker(HIVPatientReportSiteMarkerInfo site, GMapMarker marker)
        {
            Site = site;
            Marker = marker;
        }

        public HIVPatientReportSiteMarkerInfo Site { get; set; }

        public GMapMarker Marker { get; set; }
    }
}
