/*
 * Pairs a view-model site layer with the map markers built for it. Each marker entry keeps the
 * site it represents beside the drawn marker. The marker list starts empty and callers fill it.
 */
using System.Collections.Generic;
using GMap.NET.WindowsPresentation;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync.SiteLayer
{
    public class GMapSiteLayer
    {
        // Ctor
        public GMapSiteLayer(ISiteLayer siteLayer)
        {
            SiteLayer = siteLayer;
            Markers = new List<GMapSiteMarker>();
        }

        public ISiteLayer SiteLayer { get; set; }

        public List<GMapSiteMarker> Markers { get; set; }
    }

    public class GMapSiteMarker
    {
        public GMapSiteMarker(ISite site, GMapMarker marker)
        {
            Site = site;
            Marker = marker;
        }

        public ISite Site { get; set; }

        public GMapMarker Marker { get; set; }
    }
}
