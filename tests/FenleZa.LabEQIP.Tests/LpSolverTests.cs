namespace FenleZa.LabEQIP.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using FenleZa.LabEQIP.Common;
    using FenleZa.LabEQIP.Common.Interfaces;
    using FenleZa.LabEQIP.Desktop.Services;
    using FenleZa.LabEQIP.Desktop.Services.Classification;
    using GalaSoft.MvvmLight.Ioc;
    using Xunit;

    /// <summary>
    /// The assignment of sites to test sites as the optimisation runs it: GapSolver builds the
    /// integer programme and LpSolver solves it through the native lp_solve library.
    /// In the database collection: the optimisation tests also set the container's folders.
    /// </summary>
    [Collection("Database")]
    public class LpSolverTests : IDisposable
    {
        private readonly TemporaryFolders _folders = new TemporaryFolders();

        public LpSolverTests()
        {
            // LpSolver writes each model to the logs folder it finds in the container.
            SimpleIoc.Default.Unregister<IAppDataFolderManager>();
            SimpleIoc.Default.Register<IAppDataFolderManager>(() => _folders);
        }

        public void Dispose()
        {
            SimpleIoc.Default.Unregister<IAppDataFolderManager>();
            Directory.Delete(_folders.AppDataFolder, true);
        }

        private static Point NewPoint(int id, double longitude, int weight)
        {
            return new Point { Id = id, Code = "P" + id, Name = "Point " + id, Longitude = longitude, Weight = weight };
        }

        private static Centroid NewCentroid(int id, double longitude, long maxThroughput)
        {
            return new Centroid { Id = id, Code = "C" + id, Name = "Centre " + id, Longitude = longitude, MaxThroughput = maxThroughput };
        }

        private static GapSolver NewGapSolver()
        {
            return new GapSolver(new Calculations(null), 1, 50, long.MaxValue);
        }

        [Fact]
        public void ClassifyFindsTheLeastTotalTimeWithinCapacity()
        {
            // All three points lie nearer centre A, which holds only two: the optimum sends the
            // one whose detour to B is shortest (at longitude 0.3) to B.
            var centreA = NewCentroid(101, 0, 2);
            var centreB = NewCentroid(102, 1, 10);
            var points = new[] { NewPoint(1, 0.1, 1), NewPoint(2, 0.2, 1), NewPoint(3, 0.3, 1) };

            var result = NewGapSolver().Classify(points, new[] { centreA, centreB });

            Assert.Equal(new[] { 1, 2 }, result.Clusters.Single(c => c.Centroid.Equals(centreA)).Items.Select(p => p.Id).OrderBy(id => id));
            Assert.Equal(new[] { 3 }, result.Clusters.Single(c => c.Centroid.Equals(centreB)).Items.Select(p => p.Id));
            Assert.Empty(result.UnclassifiedPoints);
            Assert.Contains("int ", File.ReadAllText(Path.Combine(_folders.LogsFolder, "last_calculation.log")));
        }

        [Fact]
        public void ClassifyThrowsWhenNoAssignmentFitsTheCapacities()
        {
            // The capacities add up to the total weight, but no centre holds two of the points.
            var centres = new[] { NewCentroid(101, 0, 3), NewCentroid(102, 1, 3) };
            var points = new[] { NewPoint(1, 0.1, 2), NewPoint(2, 0.2, 2), NewPoint(3, 0.3, 2) };

            var exception = Assert.Throws<Exception>(() => NewGapSolver().Classify(points, centres));

            Assert.Equal(StringResources.Optimization_NoSolutions, exception.Message);
        }
    }
}
