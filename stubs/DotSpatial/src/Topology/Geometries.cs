// Stand-in for DotSpatial.Topology's IBasicGeometry, Point, MultiPoint and LineString, written from this
// program's callers; each wraps a NetTopologySuite geometry.
using System.Collections.Generic;
using System.Linq;
using Nts = NetTopologySuite.Geometries;

namespace DotSpatial.Topology
{
    public interface IBasicGeometry
    {
        IList<Coordinate> Coordinates { get; }
    }

    /// <summary>
    /// Base of the geometries callers build, and the type of the parts read back from a shapefile.
    /// </summary>
    public class BasicGeometry : IBasicGeometry
    {
        internal static readonly Nts.GeometryFactory Factory = new Nts.GeometryFactory();

        internal BasicGeometry(Nts.Geometry ntsGeometry)
        {
            NtsGeometry = ntsGeometry;
        }

        internal Nts.Geometry NtsGeometry { get; }

        /// <summary>
        /// Every vertex in order; for a polygon the shell and then each hole, every ring closed.
        /// </summary>
        public IList<Coordinate> Coordinates
        {
            get { return NtsGeometry.Coordinates.Select(c => new Coordinate(c.X, c.Y)).ToList(); }
        }

        internal static Nts.Coordinate[] ToNts(IEnumerable<Coordinate> coordinates)
        {
            return coordinates.Select(c => new Nts.Coordinate(c.X, c.Y)).ToArray();
        }
    }

    public class Point : BasicGeometry
    {
        public Point(Coordinate coordinate) : base(Factory.CreatePoint(ToNts(new[] { coordinate })[0]))
        {
        }
    }

    public class MultiPoint : BasicGeometry
    {
        public MultiPoint(IEnumerable<Coordinate> coordinates)
            : base(Factory.CreateMultiPointFromCoords(ToNts(coordinates)))
        {
        }
    }

    public class LineString : BasicGeometry
    {
        public LineString(IEnumerable<Coordinate> coordinates) : base(Factory.CreateLineString(ToNts(coordinates)))
        {
        }
    }
}
