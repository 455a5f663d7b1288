// Stand-in for DotSpatial.Data's FeatureSet, written from this program's callers; the shapefile work is
// done by NetTopologySuite.IO.Esri.Shapefile.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using DotSpatial.Topology;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using Nts = NetTopologySuite.Geometries;
using NtsShapefile = NetTopologySuite.IO.Esri.Shapefile;

namespace DotSpatial.Data
{
    /// <summary>
    /// Features of one geometry type, with one row of DataTable each.
    /// </summary>
    public class FeatureSet
    {
        private FeatureType? _featureType;

        public FeatureSet()
        {
        }

        public FeatureSet(FeatureType featureType)
        {
            _featureType = featureType;
        }

        public DataTable DataTable { get; } = new DataTable();

        public IList<IFeature> Features { get; } = new List<IFeature>();

        /// <summary>
        /// Adds the geometry with a new row added to DataTable; a set made without a type takes the
        /// first geometry's.
        /// </summary>
        public IFeature AddFeature(IBasicGeometry geometry)
        {
            var basicGeometry = (BasicGeometry)geometry;
            return AddFeature(basicGeometry, ToFeatureType(basicGeometry.NtsGeometry));
        }

        internal Feature AddFeature(BasicGeometry geometry, FeatureType featureType)
        {
            if (_featureType == null) _featureType = featureType;
            var dataRow = DataTable.NewRow();
            DataTable.Rows.Add(dataRow);
            var feature = new Feature(geometry, featureType, dataRow);
            Features.Add(feature);
            return feature;
        }

        /// <summary>
        /// Writes the .shp, .shx and .dbf (and a .cpg naming UTF-8), one dbf field per DataTable column.
        /// </summary>
        public void SaveAs(string fileName, bool overwrite)
        {
            if (!overwrite && File.Exists(fileName)) throw new IOException("File exists: " + fileName);
            var fields = DataTable.Columns.Cast<DataColumn>().Select(CreateField).ToArray();
            var options = new ShapefileWriterOptions(ToShapeType(_featureType), fields)
            {
                Encoding = Encoding.UTF8
            };
            using (var writer = NtsShapefile.OpenWrite(fileName, options))
            {
                foreach (Feature feature in Features)
                {
                    writer.Geometry = feature.Geometry.NtsGeometry;
                    writer.Fields.SetValues(feature.DataRow.ItemArray.Select(v => v is DBNull ? null : v).ToArray());
                    writer.Write();
                }
            }
        }

        /// <summary>
        /// dbf names hold at most 10 characters; text fields are as wide as the longest value (254 at most).
        /// </summary>
        private DbfField CreateField(DataColumn column)
        {
            var name = column.ColumnName.Length > 10 ? column.ColumnName.Substring(0, 10) : column.ColumnName;
            if (column.DataType == typeof(decimal)) return new DbfFloatField(name);
            if (column.DataType != typeof(string)) return DbfField.Create(name, column.DataType);
            var length = DataTable.Rows.Cast<DataRow>().Select(r => Encoding.UTF8.GetByteCount(r[column] as string ?? ""));
            return new DbfCharacterField(name, Math.Min(254, Math.Max(1, length.DefaultIfEmpty().Max())));
        }

        private static FeatureType ToFeatureType(Nts.Geometry geometry)
        {
            switch (geometry)
            {
                case Nts.Point _: return FeatureType.Point;
                case Nts.MultiPoint _: return FeatureType.MultiPoint;
                case Nts.ILineal _: return FeatureType.Line;
                case Nts.IPolygonal _: return FeatureType.Polygon;
                default: throw new NotSupportedException("Geometry type not supported: " + geometry.GeometryType);
            }
        }

        internal static FeatureType ToFeatureType(ShapeType shapeType)
        {
            if (shapeType.IsPoint()) return FeatureType.Point;
            if (shapeType.IsMultiPoint()) return FeatureType.MultiPoint;
            if (shapeType.IsPolyLine()) return FeatureType.Line;
            if (shapeType.IsPolygon()) return FeatureType.Polygon;
            throw new NotSupportedException("Shape type not supported: " + shapeType);
        }

        private static ShapeType ToShapeType(FeatureType? featureType)
        {
            switch (featureType)
            {
                case FeatureType.Point: return ShapeType.Point;
                case FeatureType.MultiPoint: return ShapeType.MultiPoint;
                case FeatureType.Line: return ShapeType.PolyLine;
                case FeatureType.Polygon: return ShapeType.Polygon;
                // A set made without a type that never got a feature is written as an empty point shapefile.
                default: return ShapeType.Point;
            }
        }
    }
}
