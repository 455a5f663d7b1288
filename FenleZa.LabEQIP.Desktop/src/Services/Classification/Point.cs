/*
 * A map point whose identity is its Id alone: two points with the same Id are equal and hash alike
 * even if their names or coordinates differ. This holds in dictionaries, sets and Distinct.
 */
using FenleZa.LabEQIP.Common.Interfaces;

namespace FenleZa.LabEQIP.Desktop.Services.Classification
{
    public class Point : IPoint
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public int Weight { get; set; }

        public override bool Equals(object obj)
        {
            var point = obj as Point;
            if (point != null) return Equals(point);
            return false;
        }

        protected bool Equals(Point other)
        {
            return Id == other.Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
