/*
 * Holds a classification outcome: the clusters built and the points left in none.
 */
using System.Collections.Generic;

namespace FenleZa.LabEQIP.Desktop.Services.Classification
{
    public class ClassificationResult
    {
        public IEnumerable<Cluster> Clusters { get; set; }
        public IEnumerable<Point> UnclassifiedPoints { get; set; }
    }
}
