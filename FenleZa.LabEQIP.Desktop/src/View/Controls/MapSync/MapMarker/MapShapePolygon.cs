/*
 * Polygon feature marker that splits each part into rings and draws them together as one geometry
 * group. A ring ends when a point repeats the ring's first point. Rings are projected to pixels
 * relative to the first point of the first part.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GMap.NET;
using GMap.NET.WindowsPresentation;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync.MapMarker
{
    public class MapShapePolygon : MapShape
    {
        /// <summary>
        /// Default value used as the "no ring open" marker, tested through IsEmpty.
        /// </summary>
        private static readonly PointLatLng EmptyPoint = new PointLatLng();
        private readonly List<Point> _localPath;
        private readonly List<Geometry> _data;

        public MapShapePolygon(List<PointLatLng[]> points)
            : base(points)
        {
            _localPath = new List<Point>();
            _data = new List<Geometry>();
        }

        public override void RegenerateShape(GMapControl map)
        {
            if (map == null || !Parts.Any())
            {
                return;
            }
            Position = Parts[0][0];
            _localPath.Clear();
            _data.Clear();
            var center = map.FromLatLngToLocal(Position);
            // Holds the first point of the open ring. For example, the part A,B,C,A,D,E,F gives
            // ring A-B-C-A when A returns, and D-E-F is drawn after the inner loop.
            var current = EmptyPoint;
            foreach (var part in Parts)
            {
                foreach (var point in part)
                {
                    var pLocal = map.FromLatLngToLocal(new PointLatLng(point.Lat, point.Lng));
                    _localPath.Add(new Point(pLocal.X - center.X, pLocal.Y - center.Y));
                    if (current.IsEmpty)
                    {
                        current = point;       //This will allow to create polygons without last point the same as the first one - as to meet ESRI standards
                    }
                    else if (point.Equals(current))
                    {
                        current = EmptyPoint;
                        // Rings whose points all project onto the marker's position are skipped.
                        if (CanShow(_localPath))
                        {
                            _data.Add(map.CreatePolygonPath(_localPath).Data);
                        }
                        _localPath.Clear();
                    }
                }
                // Emits whatever ring is left at the end of a part, including one that was never
                // explicitly closed, and marks that no ring is open.
                if (CanShow(_localPath))
                {
                    _data.Add(map.CreatePolygonPath(_localPath).Data);
                }
                _localPath.Clear();
                current = EmptyPoint;
            }
            // With no shape the rings are not assigned. No rings give null data, and an
            // unrecognized shape type is dropped.
            if (Shape == null)
            {
                return;
            }
            var globalData = _data.Any() ? new GeometryGroup { Children = new GeometryCollection(_data) } : null;
            if (Shape is FenleZa.LabEQIP.Desktop.View.Map.MapShapeView)
            {
                ((FenleZa.LabEQIP.Desktop.View.Map.MapShapeView)Shape).Data = globalData;
            }
            else if (Shape is System.Windows.Shapes.Path)
            {
                ((System.Windows.Shapes.Path)Shape).Data = globalData;
            }
            else if (Shape is MapUIElement)
            {
                ((MapUIElement)Shape).Data = globalData;
            }
            else
            {
                Shape = null;
            }
        }
    }
}
