/*
 * Base for map markers built from shapefile features made of one or more parts, each an array of
 * lat/lng points. Create picks the subclass from the feature type and styles it from the owning
 * shape layer. Subclasses rebuild their pixel geometry in RegenerateShape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FenleZa.LabEQIP.Desktop.Services.ShpService;
using FenleZa.LabEQIP.Desktop.View.Controls.MapSync.ShapeLayer;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync.MapMarker
{
    public abstract class MapShape : GMap.NET.WindowsPresentation.GMapMarker, GMap.NET.WindowsPresentation.IShapable
    {
        protected readonly List<GMap.NET.PointLatLng[]> Parts;

        /// <summary>
        /// The list must hold at least one part with at least one point, because that first point
        /// becomes the marker's position; ToList copies the list but not the point arrays.
        /// </summary>
        protected MapShape(List<GMap.NET.PointLatLng[]> points) : base(points[0][0])
        {
            Parts = points.ToList();
            Position = Parts[0][0];
        }

        public abstract void RegenerateShape(GMap.NET.WindowsPresentation.GMapControl map);

        /// <summary>
        /// Points here are relative to the first point, so this is false for an empty list or when
        /// every point projects onto that first point.
        /// </summary>
        protected bool CanShow(List<Point> list)
        {
            // only for visible shapes
            return list.Any(p => Math.Abs(p.X) > 0 || Math.Abs(p.Y) > 0);
        }

        public static MapShape Create(GMapShapeLayer gMapShapeLayer, FigureShape figureShape)
        {
            MapShape mapShape = null;
            var shapeLayer = gMapShapeLayer.ShapeLayer;
            switch (figureShape.Type)
            {
                case DotSpatial.Topology.FeatureType.Line:
                    mapShape = new MapShapeRoute(figureShape.Parts);
                    break;

                case DotSpatial.Topology.FeatureType.Point:
                case DotSpatial.Topology.FeatureType.MultiPoint:
                    mapShape = new MapShapePoint(figureShape.Parts);
                    break;

                case DotSpatial.Topology.FeatureType.Polygon:
                    mapShape = new MapShapePolygon(figureShape.Parts);
                    break;
            }

            // Feature types other than line, point, multipoint and polygon leave the result null;
            // the layer's order becomes the z-index.
            if (mapShape != null)
            {
                mapShape.ZIndex = (int)shapeLayer.Order;
                mapShape.Shape = new MapUIElement
                {
                    Fill = shapeLayer.FillColor,
                    FillOpacity = shapeLayer.FillOpacity,
                    Stroke = shapeLayer.LineColor,
                    StrokeThickness = shapeLayer.LineThickness,
                    Metadata = figureShape.Metadata,
                };
            }

            return mapShape;
        }
    }
}
