/*
 * Pairs two points with a distance and a time between them.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Classification
{
    public class Relation
    {
        public Point PointA { get; set; }
        public Point PointB { get; set; }
        public double Distance { get; set; }
        public long Time { get; set; }
    }
}
