/*
 * Pairs a view-model link layer with its map markers. Each marker entry records both sites the
 * link joins, the site and its test site, next to the drawn marker. The layer starts with an empty
 * marker list that callers fill.
 */
using System.Collections.Generic;
using GMap.NET.WindowsPresentation;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync.LinkLayer
{
    public class GMapLinkLayer
    {
        // Ctor
        public GMapLinkLayer(ILinkLayer linkLayer)
        {
            LinkLayer = linkLayer;
            Markers = new List<GMapLinkMarker>();
        }

        public ILinkLayer LinkLayer { get; set; }

        public List<GMapLinkMarker> Markers { get; set; }
    }

    public class GMapLinkMarker
    {
        public GMapLinkMarker(ISite site, ISite testSite, GMapMarker marker)
        {
            Site = site;
            TestSite = testSite;
            Marker = marker;
        }

        public ISite Site { get; set; }

        public ISite TestSite { get; set; }

        public GMapMarker Marker { get; set; }
    }
}
