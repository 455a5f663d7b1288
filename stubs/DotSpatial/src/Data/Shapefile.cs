// Stand-in for DotSpatial.Data's Shapefile and IProgressHandler, written from this program's callers;
// the reading is done by NetTopologySuite.IO.Esri.Shapefile.
using System;
using System.Linq;
using DotSpatial.Topology;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Readers;
using NtsShapefile = NetTopologySuite.IO.Esri.Shapefile;

namespace DotSpatial.Data
{
    public interface IProgressHandler
    {
        void Progress(string key, int percent, string message);
    }

    public class Shapefile : FeatureSet
    {
        private Shapefile(FeatureType featureType) : base(featureType)
        {
        }

        /// <summary>
        /// Reads the whole shapefile: one DataTable column per dbf field and one feature, with its row,
        /// per record not marked deleted. Progress is reported by whole percents of the records read.
        /// </summary>
        public static Shapefile OpenFile(string fileName, IProgressHandler progressHandler)
        {
            // Polygons whose rings break the shapefile's rules (orientation, order) are mended, not refused.
            var options = new ShapefileReaderOptions { GeometryBuilderMode = GeometryBuilderMode.QuickFixInvalidShapes };
            using (var reader = NtsShapefile.OpenRead(fileName, options))
            {
                var featureType = ToFeatureType(reader.ShapeType);
                var shapefile = new Shapefile(featureType);
                foreach (var field in reader.Fields) shapefile.DataTable.Columns.Add(field.Name, ToColumnType(field));
                var recordsRead = 0;
                var percent = -1;
                while (reader.Read(out var deleted))
                {
                    if (!deleted)
                    {
                        var feature = shapefile.AddFeature(new BasicGeometry(reader.Geometry), featureType);
                        feature.DataRow.ItemArray = reader.Fields.Select(f => f.Value ?? DBNull.Value).ToArray();
                    }
                    var newPercent = ++recordsRead * 100 / reader.RecordCount;
                    if (newPercent != percent && progressHandler != null)
                        progressHandler.Progress(fileName, percent = newPercent, "Reading " + fileName);
                }
                return shapefile;
            }
        }

        private static Type ToColumnType(DbfField field)
        {
            switch (field.FieldType)
            {
                case DbfType.Date: return typeof(DateTime);
                case DbfType.Logical: return typeof(bool);
                case DbfType.Float: return typeof(double);
                case DbfType.Numeric: return field.NumericScale > 0 ? typeof(double) : field.Length > 10 ? typeof(long) : typeof(int);
                default: return typeof(string);
            }
        }
    }
}
