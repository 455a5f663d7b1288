// Stand-in for DotSpatial.Topology's Coordinate and FeatureType, written from this program's callers.
namespace DotSpatial.Topology
{
    /// <summary>
    /// A plain vertex: X is the longitude and Y the latitude in this program's shapefiles.
    /// </summary>
    public class Coordinate
    {
        public Coordinate(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public enum FeatureType
    {
        Point,
        Line,
        MultiPoint,
        Polygon
    }
}
