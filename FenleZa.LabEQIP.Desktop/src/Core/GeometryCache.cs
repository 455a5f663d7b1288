using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace FenleZa.LabEQIP.Desktop.Core
{
    /// <summary>
    /// Keeps one frozen geometry per shape and size, so markers of the same kind share it.
    /// </summary>
    public class GeometryCache : IGeometryCache
    {
        private readonly Dictionary<Tuple<string, double>, Geometry> _geometries = new Dictionary<Tuple<string, double>, Geometry>();

        /// <summary>
        /// The shape is WPF path markup drawn in the unit square; it is scaled to size by size.
        /// </summary>
        public Geometry GetGeometry(string shape, double size)
        {
            var key = Tuple.Create(shape, size);
            Geometry geometry;
            if (!_geometries.TryGetValue(key, out geometry))
            {
                // Parse gives a frozen geometry, so a copy takes the transform.
                geometry = Geometry.Parse(shape).Clone();
                geometry.Transform = new ScaleTransform(size, size);
                geometry.Freeze();
                _geometries.Add(key, geometry);
            }
            return geometry;
        }
    }
}
