/*
 * An equality comparer for site linkages that compares the Site and TestSite of each linkage, so
 * two distinct objects with the same pair count as one in sets and dictionaries.
 */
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

            // Null parts are compared as GetHashCode treats them: a null part equals only null.
            return object.Equals(x.Site, y.Site) && object.Equals(x.TestSite, y.TestSite);
        }

        public int GetHashCode(ISiteLinkage x)
        {
            // XOR makes swapped pairs share a hash: (A, B) and (B, A) hash alike but are unequal,
            // which costs only a collision.
            return ReferenceEquals(x, null) ? 0 : (x.Site == null ? 0 : x.Site.GetHashCode()) ^ (x.TestSite == null ? 0 : x.TestSite.GetHashCode());
        }
    }
}
