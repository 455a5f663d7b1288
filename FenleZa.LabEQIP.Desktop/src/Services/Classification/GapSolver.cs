/*
 * Assigns weighted points to clusters with throughput caps by building a linear program over
 * point-cluster pairs and reading the solver's 0/1 answer back into clusters. The overload taking
 * centroids runs one pass: Initialize, CalculateTimes, CreateEquations, SolveEquations, with a
 * progress event before each. Each step reads state the previous one left in _times, _clusters,
 * _pointsToClassify and the LP solver, so the order cannot change. The overload taking throughputs
 * seeds its own centroids and repeats assignment and medoid recalculation until the centroids
 * settle, first by nearest time and then through the LP. Points beyond the cut-off time from every
 * centre end up unclassified.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Common.Interfaces;

namespace FenleZa.LabEQIP.Desktop.Services.Classification
{
    public class GapSolver
    {
        private readonly ICalculations _calculations;
        private readonly double _circuityFactor;
        private readonly double _transportationSpeed;
        private readonly long _cutOff;
        private readonly IEnumerable<Relation> _pointRelations;

        private readonly LpSolver _lpSolver;
        private readonly List<Point> _points;
        private readonly List<Point> _unclassifiedPoints;
        private readonly List<Cluster> _clusters;
        /// <summary>
        /// Indexed [pointIndex][clusterIndex]: the travel time from that cluster's centroid to that
        /// point, refilled by CalculateTimes whenever the centroids move.
        /// </summary>
        private long[][] _times;
        /// <summary>
        /// Number of point-cluster pairs over all points; each Equation is created with this size.
        /// </summary>
        private int _equationSize;

        private RelationCollection _relationCollection;

        public event EventHandler<SolveProgressEventArgs> SolveProgressChanged;
        /// <summary>
        /// Filled by CreateEquations with only the points that have some cluster within the
        /// cut-off, together with their time rows in matching order. SolveEquations uses the same
        /// list to decode LP variable indices.
        /// </summary>
        private List<long[]> _timesToClassify;
        private List<Point> _pointsToClassify;

        public GapSolver(ICalculations calculations, double circuityFactor, double transportationSpeed, long cutOff, IEnumerable<Relation> pointRelations = null)
        {
            _calculations = calculations;
            _cutOff = cutOff;
            _circuityFactor = circuityFactor;
            _transportationSpeed = transportationSpeed;
            _pointRelations = pointRelations;
            _lpSolver = new LpSolver();
            _points = new List<Point>();
            _unclassifiedPoints = new List<Point>();
            _clusters = new List<Cluster>();
        }

        /// <summary>
        /// Throws when total centroid capacity is below total point weight, or when the solver
        /// returns a non-zero code. The returned lists are this instance's own, so a later Classify
        /// call clears and refills them.
        /// </summary>
        public ClassificationResult Classify(IEnumerable<Point> points, IEnumerable<Centroid> centroids)
        {
            FireSolveProgress(new SolveProgressEventArgs(SolvingSteps.SolverInitializing, StringResources.SolverInitializing));
            Initialize(points, centroids);
            FireSolveProgress(new SolveProgressEventArgs(SolvingSteps.CalculatingDistances, StringResources.CalculatingDistances));
            CalculateTimes();
            FireSolveProgress(new SolveProgressEventArgs(SolvingSteps.CreatingEquations, StringResources.CreatingEquations));
            CreateEquations();
            FireSolveProgress(new SolveProgressEventArgs(SolvingSteps.SolvingEquations, StringResources.SolvingEquations));
            SolveEquations();
            return MakeReport(_clusters, _unclassifiedPoints);
        }

        /// <summary>
        /// Each pass loops until no centroid moved or the limit is reached. iComplete is compared
        /// before it is incremented, and only when some centroid changed, so with maxIterations 20
        /// the body runs at most 21 times. Pass 0 ignores cut-off and capacity; pass 1 applies both
        /// through the LP.
        /// </summary>
        public ClassificationResult Classify(IEnumerable<Point> points, IEnumerable<long> clusterThroughputs, int maxIterations = 20)
        {
            Initialize(points, clusterThroughputs);
            for (var i = 0; i < 2; i++) // i = 0: nearest centre by time only; i = 1: through the LP
            {
                var iComplete = 0;
                do
                {
                    // The copy is taken before the centroids can move, so CentroidChanged compares
                    // against the start of this iteration.
                    _clusters.ForEach(c => c.StoreCentroid());
                    // Times must be recomputed because RecalculateCentroids may have picked new
                    // centre points.
                    CalculateTimes();

                    if (i == 0)
                    {
                        ClassifyPointsByTimeOnly();
                    }
                    else
                    {
                        CreateEquations();
                        SolveEquations();
                    }
                    RecalculateCentroids();
                    if (_clusters.Any(c => c.CentroidChanged) && iComplete++ < maxIterations) continue;
                    break;
                } while (true);
                // After each pass the largest throughput goes to the heaviest cluster, so the LP
                // in pass 1 uses capacities matched to the clusters that pass 0 produced.
                SetThroughputs(clusterThroughputs);
            }
            return MakeReport(_clusters, _unclassifiedPoints);
        }

        /// <summary>
        /// Reads the cache built by the latest Initialize. Before any Classify call
        /// _relationCollection is null, and a pair never timed is absent, where the lookup throws.
        /// </summary>
        public Relation GetRelation(Point a, Point b)
        {
            return _relationCollection.GetRelation(a, b);
        }

        /// <summary>
        /// Builds a jagged array of length1 rows, each a fresh array of length2 default values.
        /// </summary>
        private T[][] CreateArray<T>(int length1, int length2)
        {
            var array = new T[length1][];
            for (var i = 0; i < length1; i++)
            {
                array[i] = new T[length2];
            }
            return array;
        }

        private void Initialize(IEnumerable<Point> points, IEnumerable<Centroid> centroids)
        {
            // Capacity must cover demand before any state is touched: centroids with 100 and 50
            // against points weighing 160 in total throw here.
            if (centroids.Sum(c => c.MaxThroughput) < points.Sum(s => s.Weight)) throw new Exception(StringResources.Optimization_IncorrectCapacity);

            _points.Clear();
            _points.AddRange(points);

            _clusters.Clear();
            _clusters.AddRange(centroids.Select(c => new Cluster { Centroid = c, MaxWeight = c.MaxThroughput }));

            _lpSolver.Initialize(_points.Count * _clusters.Count);

            // One LP variable per point-cluster pair.
            _equationSize = _points.Count * _clusters.Count;
            // A fresh cache is made for each Initialize and seeded again from the constructor's
            // relations, so times computed in an earlier Classify call are not reused.
            _relationCollection = new RelationCollection(_calculations, _circuityFactor, _transportationSpeed, _pointRelations);
            _times = CreateArray<long>(_points.Count, _clusters.Count);
        }

        private void Initialize(IEnumerable<Point> points, IEnumerable<long> clusterThroughputs)
        {
            var centroids = InitializeCentroids(points, clusterThroughputs);
            Initialize(points, centroids);
        }

        private void FireSolveProgress(SolveProgressEventArgs args)
        {
            // Without subscribers the event is null and nothing is raised.
            if (SolveProgressChanged != null)
            {
                SolveProgressChanged(this, args);
            }
        }

        private void CalculateTimes()
        {
            for (var pointIndex = 0; pointIndex < _points.Count; pointIndex++)
            {
                for (var clusterIndex = 0; clusterIndex < _clusters.Count; clusterIndex++)
                {
                    // The centroid is passed first, but RelationCollection keys ignore argument
                    // order.
                    _times[pointIndex][clusterIndex] = _relationCollection.GetTime(_clusters[clusterIndex].Centroid, _points[pointIndex]);
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole LP from the current _times and capacities. Example with cut-off 60: a
        /// point with times [75, 90] moves to _unclassifiedPoints, while one with [75, 40] stays to
        /// be classified.
        /// </summary>
        private void CreateEquations()
        {
            _timesToClassify = _times.ToList();
            _pointsToClassify = _points.ToList();
            _unclassifiedPoints.Clear();

            for (var i = 0; i < _points.Count; i++)
            {
                if (_times[i].Any(t => t <= _cutOff)) continue;   //if found a centroid suitable

                // Each removal takes the point and its own row of times, keeping the two lists in
                // step for the index arithmetic below.
                _pointsToClassify.Remove(_points[i]);
                _timesToClassify.Remove(_times[i]);

                _unclassifiedPoints.Add(_points[i]);
            }

            //Add inequalities for maximum capacity
            var equations = new List<Equation>();
            // One capacity row per cluster: the sum of each weight times its assignment variable
            // must be at most MaxWeight.
            for (var centroidIndex = 0; centroidIndex < _clusters.Count; centroidIndex++)
            {
                var equation = new Equation(_equationSize)
                {
                    Operator = EquationOperator.LowerEqual,
                    Value = _clusters[centroidIndex].MaxWeight
                };

                for (var pointIndex = 0; pointIndex < _pointsToClassify.Count; pointIndex++)
                {
                    // Variables are laid out cluster by cluster: with 3 points to classify,
                    // cluster 1 and point 2 map to index 1*3+2 = 5.
                    var equationIndex = centroidIndex * _pointsToClassify.Count + pointIndex;
                    equation[equationIndex] = _pointsToClassify[pointIndex].Weight;
                }
                equations.Add(equation);
            }

            //Add inequalities to satisfy the classification
            for (var pointIndex = 0; pointIndex < _pointsToClassify.Count; pointIndex++)
            {
                //Equation for satisfying the classification of a point
                var equation = new Equation(_equationSize)
                {
                    Operator = EquationOperator.Equal,
                    Value = 1
                };

                // Each point's assignment row must equal 1, counting only clusters within the
                // cut-off. Clusters beyond it get coefficient 0, so times [30, 90] at cut-off 60
                // give coefficients 1 and 0.
                for (var clusterIndex = 0; clusterIndex < _clusters.Count; clusterIndex++)
                {
                    var equationIndex = clusterIndex * _pointsToClassify.Count + pointIndex;
                    equation[equationIndex] = (_timesToClassify[pointIndex][clusterIndex] > _cutOff) ? 0 : 1;
                }
                equations.Add(equation);
            }

            //Add Objective Function
            var objectiveEquation = new Equation(_equationSize, true);
            for (var pointIndex = 0; pointIndex < _pointsToClassify.Count; pointIndex++)
            {
                for (var clusterIndex = 0; clusterIndex < _clusters.Count; clusterIndex++)
                {
                    var equationIndex = clusterIndex * _pointsToClassify.Count + pointIndex;
                    // Each variable's objective coefficient is its travel time.
                    objectiveEquation[equationIndex] = _timesToClassify[pointIndex][clusterIndex];
                }
            }
            equations.Add(objectiveEquation);
            // Equations are handed over in order: capacity rows, then assignment rows, then the
            // objective.
            _lpSolver.SetEquations(equations);
        }

        private void SolveEquations()
        {
            var result = new double[_equationSize];

            var returnCode = _lpSolver.Solve(ref result);
            // A failed solve leaves no assignment to read, as an infeasible one does.
            if (returnCode != 0) throw new Exception(StringResources.Optimization_NoSolutions);
            // Clusters are emptied so their items reflect only this solution.
            _clusters.ForEach(c => c.Clear());
            for (var i = 0; i < result.Length; i++)
            {
                // Only a value exactly equal to 1 counts as an assignment. A fractional value such
                // as 0.5 or 0.9999 leaves the point in no cluster, and the line after the loop
                // then marks it unclassified.
                if (result[i].CompareTo(1) != 0) continue;

                // Inverse of the layout: index 5 with 3 points gives cluster 5/3 = 1 and point 5%3
                // = 2.
                var clusterIndex = i / _pointsToClassify.Count;
                var pointIndex = i % _pointsToClassify.Count;

                _clusters[clusterIndex].Items.Add(_pointsToClassify[pointIndex]);
            }
            // A point left in no cluster is unclassified, as are those beyond the cut-off.
            _unclassifiedPoints.AddRange(_pointsToClassify.Where(p => !_clusters.Any(c => c.Items.Contains(p))));
            Debug.WriteLine(StringResources.Optimization_ReturnCode + returnCode);
        }

        private ClassificationResult MakeReport(List<Cluster> clusters, List<Point> unclassifiedPoints)
        {
            return new ClassificationResult()
            {
                Clusters = clusters,
                UnclassifiedPoints = unclassifiedPoints
            };
        }

        /// <summary>
        /// Seeds one centroid per throughput by sorting points by their plain distance from
        /// latitude 0, longitude 0 and taking every offset-th one. Example: 10 points and 3
        /// throughputs give offset 3 and seeds at positions 0, 3 and 6. An empty throughput list
        /// divides by zero and throws; more throughputs than points give offset 0, so every seed is
        /// the first point.
        /// </summary>
        private IEnumerable<Centroid> InitializeCentroids(IEnumerable<Point> points, IEnumerable<long> clusterThroughputs)
        {
            var orderedPoints = points.OrderBy(s => Math.Sqrt(Math.Pow(s.Longitude, 2) + Math.Pow(s.Latitude, 2))).ToArray();
            var offset = orderedPoints.Length / clusterThroughputs.Count();
            var initialPoints = new List<Centroid>();
            var j = 0;
            foreach (var throughput in clusterThroughputs)
            {
                var centroid = ConvertToCentroid(orderedPoints[j], throughput);
                initialPoints.Add(centroid);
                j += offset;
            }
            return initialPoints;
        }

        /// <summary>
        /// Puts each point in its nearest cluster, ignoring cut-off and capacity. IndexOf finds the
        /// first minimum, so ties go to the lower cluster index.
        /// </summary>
        private void ClassifyPointsByTimeOnly()
        {
            _clusters.ForEach(c => c.Clear());

            for (var i = 0; i < _points.Count; i++)
            {
                var time = _times[i].Min();
                var index = _times[i].ToList().IndexOf(time);
                _clusters[index].Items.Add(_points[i]);
            }
        }

        /// <summary>
        /// Moves each cluster's centre to the member whose summed travel time to all members,
        /// itself included, is smallest. The strict comparison keeps the earliest member on ties,
        /// and an empty cluster keeps its centroid.
        /// </summary>
        private void RecalculateCentroids()
        {
            foreach (var cluster in _clusters)
            {
                var index = -1;
                var minSum = double.MaxValue;
                for (var i = 0; i < cluster.Items.Count; i++)
                {
                    var sum = cluster.Items.Sum(c => _relationCollection.GetTime(cluster.Items[i], c));
                    if (!(sum < minSum)) continue;
                    minSum = sum;
                    index = i;
                }
                if (index >= 0) cluster.Centroid = cluster.Items[index];
            }
        }

        /// <summary>
        /// Pairs clusters and throughputs greedily by rank: cluster weights 120, 80 and 50 with
        /// throughputs 100, 200 and 150 receive 200, 150 and 100. Equal weights are taken in list
        /// order.
        /// </summary>
        private void SetThroughputs(IEnumerable<long> throughputs)
        {
            var throughputsList = throughputs.ToList();
            var clustersList = _clusters.ToList();
            for (var i = 0; i < _clusters.Count; i++)
            {
                var maxWeight = clustersList.Max(c => c.TotalWeight);
                var cluster = clustersList.FirstOrDefault(c => c.TotalWeight == maxWeight);
                if (cluster == null) continue;
                var throughput = throughputsList.Max();
                cluster.MaxWeight = throughput;
                throughputsList.Remove(throughput);
                clustersList.Remove(cluster);
            }
        }

        /// <summary>
        /// Copies the seed point's fields, weight included, into a new Centroid that carries the
        /// throughput as its capacity.
        /// </summary>
        private Centroid ConvertToCentroid(Point point, long maxThroughput)
        {
            return new Centroid
            {
                Id = point.Id,
                Code = point.Code,
                Name = point.Name,
                Latitude = point.Latitude,
                Longitude = point.Longitude,
                Weight = point.Weight,
                MaxThroughput = maxThroughput
            };
        }
    }
}
