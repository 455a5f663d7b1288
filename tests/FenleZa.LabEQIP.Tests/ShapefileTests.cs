/*
 * Checks that shapefiles round-trip: sites are written with ShpExport, or features with the
 * NetTopologySuite shapefile writer, and then read back with ShpImport. Each test then compares
 * the shapes it gets on type, metadata and coordinates. The constructor starts the shared database
 * fixture and creates a private temporary folder, and Dispose deletes that folder with everything
 * written into it.
 */
namespace FenleZa.LabEQIP.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using DotSpatial.Topology;
    using FenleZa.LabEQIP.Common;
    using FenleZa.LabEQIP.Data.Entities;
    using FenleZa.LabEQIP.Desktop.Services.ShpService;
    using GMap.NET;
    using NetTopologySuite.Features;
    using Xunit;
    using Nts = NetTopologySuite.Geometries;

    /// <summary>
    /// Sites written to a shapefile as the site layer exports them, and shapefiles read into the
    /// shapes of a shape layer. The layer exports take WPF brushes and cannot run here.
    /// </summary>
    [Collection("Database")]
    public class ShapefileTests : IDisposable
    {
        /// <summary>
        /// The Guid gives each test instance its own folder, so files from different tests never
        /// overwrite one another.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "LabEQIP-shp-" + Guid.NewGuid().ToString("N"));

        public ShapefileTests(DatabaseFixture database)
        {
            database.Start();
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private static Site NewSite(string name, double? latitude, double? longitude)
        {
            var site = Site.New();
            site.Name = name;
            // The code is the name's first letter, so "Alpha" becomes "A", which is the value the
            // metadata assertion expects.
            site.Code = name.Substring(0, 1);
            site.Latitude = latitude;
            site.Longitude = longitude;
            return site;
        }

        [Fact]
        public void ExportedSitesImportAsPointsWithTheirNameAndCodeLeavingOutTheUngeocodedOne()
        {
            var fileName = Path.Combine(_folder, "sites.shp");
            // Beta has no latitude, so it is the ungeocoded site expected to be left out, leaving
            // Alpha then Gamma in export order.
            var sites = new[] { NewSite("Alpha", 9.5, 38.75), NewSite("Beta", null, 39), NewSite("Gamma", -1.25, 36.8) };

            new ShpExport().ExportSites(sites, fileName);
            var shapes = new ShpImport().LoadShapeFile(fileName);

            Assert.Equal(new[] { "Alpha|A", "Gamma|G" }, shapes.Select(s => s.Metadata["Name"] + "|" + s.Metadata["Code"]));
            Assert.All(shapes, s => Assert.Equal(FeatureType.Point, s.Type));
            // An imported point is one part holding one coordinate, with latitude 9.5 and
            // longitude 38.75 as they were given.
            Assert.Equal(new PointLatLng(9.5, 38.75), shapes[0].Parts.Single().Single());
        }

        [Fact]
        public void EachPartOfAMultiPartRegionBecomesOneRingAndEmptyValuesAreLeftOutOfTheMetadata()
        {
            var fileName = Path.Combine(_folder, "regions.shp");
            var factory = new Nts.GeometryFactory();
            // Each ring starts and ends at (x, 0), and the first coordinate is read back as
            // longitude, so triangle(10) begins at Lng 10.
            Func<double, Nts.Polygon> triangle = x => factory.CreatePolygon(new[]
            {
                new Nts.Coordinate(x, 0), new Nts.Coordinate(x, 1), new Nts.Coordinate(x + 1, 1), new Nts.Coordinate(x, 0)
            });
            // The "Note" attribute is an empty string, so import is expected to leave it out and
            // keep only "Name".
            var region = new Feature(factory.CreateMultiPolygon(new[] { triangle(10), triangle(20) }), new AttributesTable { { "Name", "Islands" }, { "Note", "" } });
            NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(new[] { region }, fileName);

            var shape = new ShpImport().LoadShapeFile(fileName).Single();

            Assert.Equal(FeatureType.Polygon, shape.Type);
            Assert.Equal("Name", shape.Metadata.Keys.Single());
            Assert.Equal(new[] { 10d, 20d }, shape.Parts.Select(p => p.First().Lng));
            Assert.All(shape.Parts, p => Assert.Equal(p.First(), p.Last()));
        }

        [Fact]
        public void ImportGivesNullForAMissingFileAndRefusesCoordinatesOutsideDegrees()
        {
            var fileName = Path.Combine(_folder, "projected.shp");
            // A latitude of 1000000 is not in degrees; the export still writes it, and only the
            // import rejects it.
            new ShpExport().ExportSites(new[] { NewSite("Projected", 1000000, 500000) }, fileName);

            // A missing file yields null rather than an exception.
            Assert.Null(new ShpImport().LoadShapeFile(Path.Combine(_folder, "none.shp")));
            var exception = Assert.Throws<FormatException>(() => new ShpImport().LoadShapeFile(fileName));
            Assert.Equal(StringResources.Shapefile_IncorrectCoordinates, exception.Message);
        }
    }
}
