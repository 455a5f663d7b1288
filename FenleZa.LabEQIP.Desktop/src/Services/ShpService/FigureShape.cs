/*
 * Holds an imported map figure: its geometry type, attribute metadata, and one array of latitude
 * and longitude points per part. The constructors chain down to the metadata-only one, which
 * creates an empty parts list; the others then add a single part.
 */
using System.Collections.Generic;
using DotSpatial.Topology;
using GMap.NET;

namespace FenleZa.LabEQIP.Desktop.Services.ShpService
{
    public class FigureShape
    {
        public FigureShape(Dictionary<string, string> metaData)
        {
            Metadata = metaData;
            Parts = new List<PointLatLng[]>();
        }

        /// <summary>
        /// Runs after the metadata constructor has created Parts, so the list exists when the
        /// points array is added as the first part.
        /// </summary>
        public FigureShape(PointLatLng[] points, Dictionary<string, string> metaData) : this(metaData)
        {
            Parts.Add(points);
        }

        public FigureShape(PointLatLng point, Dictionary<string, string> metaData)
            : this(new[] { point }, metaData)
        {
        }

        public FigureShape(double lat, double lng, Dictionary<string, string> metaData)
            : this(new PointLatLng(lat, lng), metaData)
        {
        }

        public FeatureType Type { get; set; }

        public Dictionary<string, string> Metadata { get; set; }

        public List<PointLatLng[]> Parts { get; private set; }
    }
}
