/*
 * Point feature marker that places a pin geometry at every point of every part. All pins are
 * combined into one geometry group, placed relative to the first point, and handed to the marker's
 * shape.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GMap.NET;
using GMap.NET.WindowsPresentation;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync.MapMarker
{
    public class MapShapePoint : MapShape, IShapable
    {
        private readonly List<Geometry> _data;

        public MapShapePoint(List<PointLatLng[]> points) : base(points)
        {
            _data = new List<Geometry>();
        }

        public override void RegenerateShape(GMapControl map)
        {
            if (map == null || !Parts.Any())
            {
                return;
            }
            Position = Parts[0][0];
            var center = map.FromLatLngToLocal(Position);
            _data.Clear();
            foreach (var pointsLatLng in Parts)
            {
                foreach (var point in pointsLatLng)
                {
                    var pLocal = map.FromLatLngToLocal(new PointLatLng(point.Lat, point.Lng));
                    var p = new Point(pLocal.X - center.X, pLocal.Y - center.Y);
                    _data.Add(CreateMarker(p));
                }
            }
            // Without a shape the pins are built but not shown. The group goes to whichever of the
            // three known shape types is set, no points give null data, and any other shape type
            // is dropped.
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

        private Geometry CreateMarker(Point point)
        {
            // The shared template is cloned so each point gets its own transform. Scaling by 20
            // and then shifting by (-10, -20) puts template point (0.5, 1) exactly on p, e.g. p =
            // (100, 50): (10, 20) moves to (100, 50).
            var marker = DefaultMarker.Clone();
            marker.Transform = new TransformGroup
            {
                Children = new TransformCollection(new Transform[] {
                    new ScaleTransform(20, 20),
                    new TranslateTransform(point.X - 10, point.Y - 20)
                })
            };
            return marker;
        }

        /// <summary>
        /// Parsed once and shared by all instances; only clones of it are given transforms.
        /// </summary>
        private static readonly Geometry DefaultMarker = Geometry.Parse("M 0.5,0 C 0.1,0 0,0.4 0.5,1 M 0.5,0 C 0.9,0 1,0.4 0.5,1 M 0.5,0.2 A 0.1,0.1 0 1 0 0.5,0.4 M 0.5,0.2 A 0.1,0.1 0 1 1 0.5,0.4 Z");
    }
}
