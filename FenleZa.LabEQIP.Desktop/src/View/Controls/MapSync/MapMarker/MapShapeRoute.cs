/*
 * Line feature marker in which each part becomes its own open polyline, projected relative to the
 * first point of the first part. All polylines are drawn as one geometry group, so separate parts
 * are never joined to each other.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GMap.NET;
using GMap.NET.WindowsPresentation;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync.MapMarker
{
    public class MapShapeRoute : MapShape
    {
        private readonly List<Point> _localPath;
        private readonly List<Geometry> _data;

        public MapShapeRoute(List<PointLatLng[]> points) : base(points)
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
            foreach (var pointsLatLng in Parts)
            {
                foreach (var point in pointsLatLng)
                {
                    var pLocal = map.FromLatLngToLocal(new PointLatLng(point.Lat, point.Lng));
                    _localPath.Add(new Point(pLocal.X - center.X, pLocal.Y - center.Y));
                }
                // Parts whose points all land on the marker's position are left out; the buffer is
                // cleared after each part so parts don't run together.
                if (CanShow(_localPath))
                {
                    _data.Add(map.CreateRoutePath(_localPath).Data);
                }
                _localPath.Clear();
            }
            // With no shape nothing is assigned. Empty results give null data, and an unrecognized
            // shape type is removed.
            if (Shape == null)
            {
                return;
            }
            var globalData = _data.Any() ? new GeometryGroup { Children = new GeometryCollection(_data) } : null;
            if (Shape is FenleZa.LabEQIP.Desktop.View.Map.MapShapeView)
            {
                ((FenleZa.LabEQIP.Desktop.View.Map.MapShapeView)Shape).Data = globalData;
            } else if (Shape is System.Windows.Shapes.Path)
            {
                ((System.Windows.Shapes.Path)Shape).Data = globalData;
            } else if (Shape is MapUIElement)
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
