/*
 * A point that also carries the maximum throughput its cluster accepts.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Classification
{
    public class Centroid : Point
    {
        public long MaxThroughput { get; set; }
    }
}
