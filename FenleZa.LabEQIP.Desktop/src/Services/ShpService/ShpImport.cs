/*
 * Reads a shapefile into FigureShape objects for the map. Each feature's columns become a metadata
 * dictionary, and each non-empty geometry becomes one part of converted latitude and longitude
 * points. The class passes itself to DotSpatial as the progress handler, and progress reports are
 * forwarded through the ProgressChanged event.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DotSpatial.Data;
using DotSpatial.Topology;
using GMap.NET;
using FenleZa.LabEQIP.Common;

namespace FenleZa.LabEQIP.Desktop.Services.ShpService
{
    public class ShpImport : IProgressHandler
    {
        public List<FigureShape> LoadShapeFile(string filePath)
        {
            var lstFigureShape = new List<FigureShape>();
            // A missing file returns null rather than an empty list, so callers can tell "no file"
            // apart from "no shapes".
            if (!File.Exists(filePath)) return null;

            var fs = Shapefile.OpenFile(filePath, this);
            var columns = fs.DataTable.Columns.Cast<DataColumn>().ToList();
            foreach (var f in fs.Features)
            {
                var figureShape = RenderShapeOnLayer(columns, f);
                // Features that end up with no non-empty geometry are left out of the result.
                if (figureShape != null && figureShape.Parts.Any()) lstFigureShape.Add(figureShape);
            }

            return lstFigureShape;
        }

        private FigureShape RenderShapeOnLayer(IEnumerable<DataColumn> columns, IFeature feature)
        {
            if (feature == null) return null;

            var metaData = GetMetadata(columns, feature);
            var figure = new FigureShape(metaData) { Type = feature.FeatureType };
            for (var i = 0; i < feature.NumGeometries; i++)
            {
                var basicGeometry = feature.GetBasicGeometryN(i);
                // Geometries with no coordinates are skipped, so a feature may end up with fewer
                // parts than NumGeometries.
                if (basicGeometry.Coordinates.Count > 0)
                    figure.Parts.Add(basicGeometry.Coordinates.Select(ConvertToPointLatLong).ToArray());
            }

            return figure;
        }

        private PointLatLng ConvertToPointLatLong(Coordinate point)
        {
            // X must be a longitude in -180 to 180 and Y a latitude in -90 to 90. One point
            // outside these ranges throws and stops the whole load, for example a file in
            // projected metre coordinates.
            if (point.X < -180 || point.X > 180 ||
                point.Y < -90 || point.Y > 90)
                throw new FormatException(StringResources.Shapefile_IncorrectCoordinates);

            // PointLatLng takes latitude first, so Y comes before X.
            return new PointLatLng(point.Y, point.X);
        }

        private Dictionary<string, string> GetMetadata(IEnumerable<DataColumn> columns, IFeature feature)
        {
            // Keys are column names and values are read through each column's Caption. DBNull
            // turns into an empty string and is dropped together with other empty values.
            return
                columns.Select(c => new { Key = c.ColumnName, Value = feature.DataRow[c.Caption].ToString() })
                    .Where(c => !string.IsNullOrEmpty(c.Value))
                    .ToDictionary(c => c.Key, c => c.Value);
        }

        public event Action<int, string> ProgressChanged;

        /// <summary>
        /// The key argument is not passed on; subscribers receive only the percent and message.
        /// </summary>
        public void Progress(string key, int percent, string message)
        {
            if (ProgressChanged!= null) ProgressChanged(percent, message);
        }
    }
}
