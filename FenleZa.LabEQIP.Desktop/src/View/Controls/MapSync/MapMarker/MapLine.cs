/*
 * Route that can draw a direction arrow on a link between map points. RegenerateShape projects the
 * lat/lng points to pixels relative to the first point. It then either puts arrow-plus-line
 * geometry into an existing Path shape or replaces the shape with a plain route path.
 * DrawLinkArrow builds that geometry from the first two projected points, using Arrow as a
 * template that is sized by LineThickness, flipped by IsDirectionReverted and placed by
 * IsCapInMiddle.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using GMap.NET;
using GMap.NET.WindowsPresentation;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync.MapMarker
{
    public class MapLine : GMapRoute
    {
        public Geometry Arrow { get; set; }

        public double LineThickness { get; set; }

        public bool IsDirectionReverted { get; set; }

        public bool IsCapInMiddle { get; set; }

        public MapLine(params PointLatLng[] points) : base(points)
        {
        }

        public override void RegenerateShape(GMapControl map)
        {
            if (map == null)
            {
                return;
            }
            if (Points.Count > 1)
            {
                // The first point becomes the marker's position and every point is made relative
                // to it, so the shape draws from its own origin; with fewer than two points the
                // shape is removed.
                Position = Points[0];
                var local = new List<Point>();
                var center = map.FromLatLngToLocal(Points[0]);
                foreach (var point in Points)
                {
                    var pLocal = map.FromLatLngToLocal(new PointLatLng(point.Lat, point.Lng));
                    local.Add(new Point(pLocal.X - center.X, pLocal.Y - center.Y));
                }
                var regenerated = map.CreateRoutePath(local);
                if (Shape is System.Windows.Shapes.Path)
                {
                    ((System.Windows.Shapes.Path)Shape).Data = DrawLinkArrow(local[0], local[1]);
                }
                else
                {
                    Shape = regenerated;
                }
            }
            else
            {
                Shape = null;
            }
        }

        /// <summary>
        /// Рисует стрелку-указатель направления для связи на карте с помощью <paramref>
        /// <name>start</name>
        /// </paramref> и <paramref>
        /// <name>end</name>
        /// </paramref> точек соединения
        /// </summary>
        private Geometry DrawLinkArrow(Point start, Point end)
        {
            var line = new LineGeometry
            {
                StartPoint = start,
                EndPoint = end
            };
            if (Arrow == null)
            {
                return line;
            }
            if (IsDirectionReverted)
            {
                var temp = start;
                start = end;
                end = temp;
            }
            // Angle in degrees from start to end in screen space, e.g. start (0,0) and end (10,0)
            // give 0°, and the arrow is then turned a further 90°. The swap above only affects the
            // arrow, because the line geometry was already built.
            var angle = System.Math.Atan2(end.Y - start.Y, end.X - start.X) * 180 / System.Math.PI;

            // Dividing by 1.8 puts the cap about 56% of the way along, e.g. start (0,0) and end
            // (18,0) give (10,0).
            var midLocation = IsCapInMiddle
                ? new Point(start.X + (end.X - start.X) / 1.8, start.Y + (end.Y - start.Y) / 1.8)
                : end;

            var arrowTransformGroup = new TransformGroup();
            // Thicker lines get larger arrows, e.g. thickness 2 gives scale 1.2; the transforms
            // apply in order: scale, rotate, then move.
            var arrowScale = LineThickness * 0.3 + 0.6;
            arrowTransformGroup.Children.Add(new ScaleTransform(arrowScale, arrowScale));
            arrowTransformGroup.Children.Add(new RotateTransform(angle + 90));
            arrowTransformGroup.Children.Add(new TranslateTransform(midLocation.X, midLocation.Y));

            Arrow = Arrow.Clone();
            Arrow.Transform = arrowTransformGroup;

            var result = new GeometryGroup();
            result.Children.Add(Arrow);
            result.Children.Add(line);
            return result;
        }
    }
}
