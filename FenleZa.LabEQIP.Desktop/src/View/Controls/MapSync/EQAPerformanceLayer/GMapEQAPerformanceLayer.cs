/*
 * Pairs an equipment quality assessment performance layer from the view model with the GMap.NET
 * markers drawn for it. The marker list starts empty for callers to fill.
 */
using System.Collections.Generic;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync.EQAPerformanceLayer
{
    public class GMapEQAPerformanceLayer
    {
        public GMapEQAPerformanceLayer(IEQAPerformanceLayer layer)
        {
            EQAPerformanceLayer = layer;

            Markers = new List<GMapEQAPerformanceMarker>();
        }

        public IEQAPerformanceLayer EQAPerformanceLayer { get; set; }

        public List<GMapEQAPerformanceMarker> Markers { get; set; }
    }
}
