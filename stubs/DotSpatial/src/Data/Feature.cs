// Stand-in for DotSpatial.Data's IFeature and Feature, written from this program's callers: a geometry
// with its row of the feature set's DataTable.
using System.Data;
using DotSpatial.Topology;

namespace DotSpatial.Data
{
    public interface IFeature
    {
        DataRow DataRow { get; }

        FeatureType FeatureType { get; }

        int NumGeometries { get; }

        IBasicGeometry GetBasicGeometryN(int index);
    }

    internal class Feature : IFeature
    {
        internal Feature(BasicGeometry geometry, FeatureType featureType, DataRow dataRow)
        {
            Geometry = geometry;
            FeatureType = featureType;
            DataRow = dataRow;
        }

        internal BasicGeometry Geometry { get; }

        public DataRow DataRow { get; }

        public FeatureType FeatureType { get; }

        /// <summary>
        /// The parts of a multi-geometry (points, lines or polygons); 1 for a single one.
        /// </summary>
        public int NumGeometries
        {
            get { return Geometry.NtsGeometry.NumGeometries; }
        }

        public IBasicGeometry GetBasicGeometryN(int index)
        {
            return new BasicGeometry(Geometry.NtsGeometry.GetGeometryN(index));
        }
    }
}
