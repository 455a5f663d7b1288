/*
 * Shape layer wrapper. GMapShapeLayer keeps the view-model shape layer, whose colors, thickness
 * and order MapShape.Create reads, together with the markers built from it. Each GMapShapeMarker
 * holds one marker and optional metadata, which is null when omitted.
 */
using System.Collections.Generic;
using GMap.NET.WindowsPresentation;
using FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync.ShapeLayer
{
    public class GMapShapeMarker
    {
        public GMapShapeMarker(GMapMarker marker, Dictionary<string, string> metadata = null)
        {
            Marker = marker;
            Metadata = metadata;
        }

        public Dictionary<string, string> Metadata { get; set; }

        public GMapMarker Marker { get; set; }
    }

    public class GMapShapeLayer
    {
        // Ctor
        public GMapShapeLayer(IShapeLayer shapeLayer)
        {
            ShapeLayer = shapeLayer;
            Markers = new List<GMapShapeMarker>();
        }

        public IShapeLayer ShapeLayer { get; set; }

        public List<GMapShapeMarker> Markers { get; set; }
    }
}
