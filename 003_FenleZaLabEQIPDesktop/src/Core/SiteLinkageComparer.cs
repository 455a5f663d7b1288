using System.Collections.Generic;
using FenleZa.LabEQIP.Data.Entities.Interfaces;

namespace FenleZa.LabEQIP.Desktop.Core
{
    public class SiteLinkageComparer : IEqualityComparer<ISiteLinkage>
    {
        public bool Equals(ISiteLinkage x, ISiteLinkage y)
        {
            if(ReferenceEquals(x, y))
                return true;

            if(ReferenceEquals(x, null) || ReferenceEquals(y, null))
                return false;

            // Throws if Site is null on x; GetHashCode, by contrast, treats null parts as 0.
            return x.Site.Equals(y.Site) && x.TestSite.Equals(y.TestSite);
        }

        public int GetHashCode(ISiteLinkage x)
        {
            // The XOR makes the hash order-free, so swapping Site and TestSite gives the same hash
            // even though Equals does not match.
            return ReferenceEquals(x, null) ? 0 : (x.Site == null ? 0 : x.Site.GetHashCode()) ^ (x.TestSite == null ? 0 : x.TestSite.GetHashCode());
        }
    }
}
