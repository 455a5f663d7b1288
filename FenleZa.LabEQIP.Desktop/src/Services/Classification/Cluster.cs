/*
 * Groups points around a centroid. StoreCentroid copies the current centroid so that
 * CentroidChanged can tell whether a later recalculation moved it.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenleZa.LabEQIP.Desktop.Services.Classification
{
    public class Cluster
    {
        public Cluster()
        {
            Items = new List<Point>();
        }

        public Point Centroid { get; set;}
        public Point OldCentroid { get; set; }

        public bool CentroidChanged
        {
            get { return !Centroid.Equals(OldCentroid); }
        }

        public List<Point> Items { get; private set; }
        public long TotalWeight
        {
            // Summed on every read, so the value follows items added or cleared.
            get { return Items.Sum(i => i.Weight); }
        }

        public long MaxWeight { get; set; }

        public void StoreCentroid()
        {
            OldCentroid = Centroid;
        }

        public void Clear()
        {
            Items.Clear();
        }
    }
}
