/*
 * Caches travel relations between pairs of points, treating a pair and its reverse as the same
 * key. The cache starts from any supplied relations, keeping the fastest when a pair repeats.
 * GetTime fills misses through ICalculations, while GetRelation only reads what is already cached.
 */
using System.Collections.Generic;
using FenleZa.LabEQIP.Common.Interfaces;

namespace FenleZa.LabEQIP.Desktop.Services.Classification
{
    public class RelationCollection
    {
        /// <summary>
        /// Unordered pair key: Equals accepts either order, and the XOR hash gives both orders the
        /// same value.
        /// </summary>
        private class RelationKey
        {
            internal Point PointA { get; set; }
            internal Point PointB { get; set; }

            public override bool Equals(object obj)
            {
                var relationKey = obj as RelationKey;
                if (relationKey != null)
                {
                    return Equals(relationKey);
                }
                return false;
            }

            private bool Equals(RelationKey otherRelationKey)
            {
                // && binds tighter than ||, so this is either a same-order match or a
                // swapped-order match.
                return PointA.Equals(otherRelationKey.PointA) &&
                       PointB.Equals(otherRelationKey.PointB) || 
                       PointA.Equals(otherRelationKey.PointB) && 
                       PointB.Equals(otherRelationKey.PointA);
            }

            public override int GetHashCode()
            {
                // A pair made of one point with itself hashes to 0.
                return PointA.GetHashCode() ^ PointB.GetHashCode();
            }
        }

        private readonly ICalculations _calculations;
        private readonly double _circuityFactor;
        private readonly double _transportationSpeed;

        private readonly Dictionary<RelationKey, Relation> _pointRelationsCache;

        public RelationCollection(ICalculations calculations, double circuityFactor, double transportationSpeed, IEnumerable<Relation> pointRelations)
        {
            _calculations = calculations;
            _circuityFactor = circuityFactor;
            _transportationSpeed = transportationSpeed;
            _pointRelationsCache = CreateRelationsDictionary(pointRelations);
        }

        public Relation GetRelation(Point a, Point b)
        {
            var relationKey = GetRelationKey(a, b);
            // The dictionary indexer throws KeyNotFoundException for a pair that was never
            // supplied or timed.
            return _pointRelationsCache[relationKey];
        }

        public long GetTime(Point a, Point b)
        {
            var relationKey = GetRelationKey(a, b);
            Relation relation;
            if (_pointRelationsCache.TryGetValue(relationKey, out relation))
            {
                // On a hit the distance is recomputed and written onto the cached relation. The
                // stored Time is returned unchanged, so supplied times take precedence over
                // computed ones.
                relation.Distance = _calculations.GetDistance(a, b, _circuityFactor);
                return relation.Time;
            }
            // On a miss, the distance uses the circuity factor and the time is derived from that
            // distance and the speed. The result is cached, so the reverse pair also hits.
            var distance = _calculations.GetDistance(a, b, _circuityFactor);
            relation = new Relation
                       {
                           PointA = a,
                           PointB = b,
                           Distance = distance,
                           Time = _calculations.GetTime(distance, _transportationSpeed)
                       };
            _pointRelationsCache.Add(relationKey, relation);
            return relation.Time;
        }

        private Dictionary<RelationKey, Relation> CreateRelationsDictionary(IEnumerable<Relation> relations)
        {
            var cache = new Dictionary<RelationKey, Relation>();
            // Null relations give an empty cache.
            if (relations == null) return cache;

            foreach (var relation in relations)
            {
                var relationKey = GetRelationKey(relation.PointA, relation.PointB);
                if (!cache.ContainsKey(relationKey))
                {
                    cache.Add(relationKey, relation);
                    continue;
                }

                // For a repeated pair in either order, the relation with the smaller Time is kept;
                // equal times keep the first one seen.
                var cacheRelation = cache[relationKey];
                if (relation.Time < cacheRelation.Time)
                {
                    cache[relationKey] = relation;
                }
            }
            return cache;
        }

        private RelationKey GetRelationKey(Point a, Point b)
        {
            return new RelationKey
                   {
                       PointA = a,
                       PointB = b
                   };
        }
    }
}
