/*
 * Holds the shared database fixture for the "Database" collection and the entity tests that run on
 * it. TemporaryFolders points every program folder at one new folder under the system temp path.
 * DatabaseFixture builds the initializer once on such folders, and each test class calls Start in
 * its constructor. The tests check how CoolStorage entities save related records, refuse or clear
 * references, nest transactions and map raw query rows.
 */
namespace FenleZa.LabEQIP.Tests
{
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using FenleZa.LabEQIP.Common;
    using FenleZa.LabEQIP.Common.Interfaces;
    using FenleZa.LabEQIP.Data.Database;
    using FenleZa.LabEQIP.Data.Entities;
    using FenleZa.LabEQIP.Data.Entities.MapLayers;
    using FenleZa.LabEQIP.Data.Entities.Settings;
    using Vici.CoolStorage;
    using Xunit;

    /// <summary>Folders of the program moved under one temporary folder.</summary>
    public class TemporaryFolders : IAppDataFolderManager
    {
        public TemporaryFolders()
        {
            // A new Guid per instance keeps separate instances' folders apart, and the Logs folder
            // is made up front.
            AppDataFolder = Path.Combine(Path.GetTempPath(), "LabEQIP-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(AppDataFolder, "Logs"));
        }

        public string AppInstalledFolder => AppDomain.CurrentDomain.BaseDirectory;
        public string AppDataFolder { get; }
        public string LogsFolder => Path.Combine(AppDataFolder, "Logs");
        /// <summary>
        /// Maps, backups and thumbnails all share the data folder.
        /// </summary>
        public string MapsFolder => AppDataFolder;
        public string DBPath => Path.Combine(AppDataFolder, "data.sqlite");
        public string BackupFolderAuto => AppDataFolder;
        public string BackupFolderUser => AppDataFolder;
        public string ThumbnailsFolder => AppDataFolder;
        /// <summary>
        /// Help is looked up under the test run's base directory, not the temporary folder.
        /// </summary>
        public string HelpFileName => Path.Combine(AppInstalledFolder, "Help.html");
    }

    /// <summary>
    /// A fresh database made as the program makes it at start. Start again before each test: other
    /// tests of the collection may have pointed the data layer at their own database.
    /// </summary>
    public class DatabaseFixture : IDisposable
    {
        private readonly TemporaryFolders _folders = new TemporaryFolders();
        /// <summary>
        /// Built once with the program's own resources, so Start repeats the same initialization on
        /// the same file.
        /// </summary>
        private readonly DatabaseInitializer _initializer;

        public DatabaseFixture()
        {
            var connectionStrings = new ConnectionStringProvider(_folders);
            var resources = new ResourcesLocator();
            var updater = new DatabaseUpdater(new MigrationsProvider(resources), new SettingsManager(), connectionStrings);
            _initializer = new DatabaseInitializer(_folders, resources, connectionStrings, updater);
            // The first start creates the database file before any test runs.
            Start();
        }

        public void Start()
        {
            // A false result from Initialize fails the test at once instead of leaving later
            // queries to fail.
            Assert.True(_initializer.Initialize());
        }

        public void Dispose()
        {
            // Removes the database file and the logs with the folder.
            Directory.Delete(_folders.AppDataFolder, true);
        }
    }

    /// <summary>Tests that use the database share one and run one at a time.</summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
    {
    }

    [Collection("Database")]
    public class EntityTests
    {
        public EntityTests(DatabaseFixture database)
        {
            database.Start();
        }

        private static Site NewSite(string code, FacilityType facilityType, FacilityLevel facilityLevel)
        {
            var site = Site.New();
            site.Name = "Site " + code;
            site.Code = code;
            site.FacilityType = facilityType;
            site.FacilityLevel = facilityLevel;
            return site;
        }

        [Fact]
        public void SiteSavesItsNewFacilityTypeAndLevelFirstAndReadsThemBack()
        {
            var facilityType = FacilityType.New();
            facilityType.Name = "Hospital A";
            var facilityLevel = FacilityLevel.New();
            facilityLevel.Name = "Level A";
            var site = NewSite("A1", facilityType, facilityLevel);
            // A fresh FacilityType is not dirty. Even so, saving the site is expected to store the
            // new type and level it references.
            Assert.False(FacilityType.New().IsDirty);

            site.Save();

            // All three records got keys from one Save of the site.
            Assert.True(site.Id > 0 && facilityType.Id > 0 && facilityLevel.Id > 0);
            var read = Site.ReadFirst("Code = @Code", "@Code", "A1");
            Assert.Equal("Hospital A", read.FacilityType.Name);
            // Equality holds between the record read back and the original instance, not only on
            // names.
            Assert.Equal(facilityLevel, read.FacilityLevel);
            // The level entity itself is the query parameter, and the one site matching it is A1.
            Assert.Equal("A1", Site.List("FacilityLevel = @FacilityLevel ", "@FacilityLevel", facilityLevel).Single().Code);
            Assert.Equal("A1", FacilityLevel.ReadFirst("Id = @Id", "@Id", facilityLevel.Id).Sites.FirstItem.Code);
            // No match gives null, not an exception.
            Assert.Null(Site.ReadFirst("Code = @Code", "@Code", "none"));
        }

        [Fact]
        public void DeletingAFacilityTypeThatASiteUsesIsRefusedAndTheSiteKeepsIt()
        {
            var facilityType = FacilityType.New();
            facilityType.Name = "Hospital FK";
            NewSite("FK1", facilityType, null).Save();

            using (var context = new CSTransaction(IsolationLevel.ReadCommitted))
            {
                // The delete is expected to fail while site FK1 still references the type. The
                // rollback discards whatever the failed attempt began.
                Assert.ThrowsAny<Exception>(() => facilityType.Delete());
                context.Rollback();
            }

            Assert.Equal("Hospital FK", Site.ReadFirst("Code = @Code", "@Code", "FK1").FacilityType.Name);
        }

        [Fact]
        public void TestSitesInfoLinksSiteAndTestTypeAndResultsFilterThroughRelations()
        {
            var testType = TestType.New();
            testType.Name = "Type B";
            var site = NewSite("B1", null, null);
            site.AdministrativeRegion = "North";
            var info = TestSitesInfo.New();
            info.Site = site;
            info.TestType = testType;
            info.Save();
            var result = EqaResult.New();
            result.Site = site;
            result.TestType = testType;
            result.Sample = "S1";
            result.Save();

            // The link row gives the relation in both directions: from site to test types and from
            // test type to sites.
            Assert.Equal("Type B", Site.ReadFirst("Id = @Id", "@Id", site.Id).TestTypes.Single().Name);
            Assert.True(TestType.ReadFirst("Id = @Id", "@Id", testType.Id).Sites.Contains(s => s.Equals(site)));
            // MonthUsage is expected to read 22 though it was never set.
            Assert.Equal(22, TestSitesInfo.ReadFirst("Site = @Site", "@Site", site).MonthUsage);
            // Each empty parameter switches its clause off: LEN of an empty region or sample is 0,
            // and a null facility type passes. Site.AdministrativeRegion reads through the
            // result's site.
            Func<string, string, int> count = (region, sample) => EqaResult.List(
                "TestType = @TestType and (LEN(@Region) = 0 or Site.AdministrativeRegion = @Region) and (LEN(@Sample) = 0 or Sample = @Sample) and (@FacilityType is null or Site.FacilityType = @FacilityType)",
                new CSParameter("@TestType", testType), new CSParameter("@Region", region),
                new CSParameter("@Sample", sample), new CSParameter("@FacilityType", null)).Count;
            Assert.Equal(1, count("", ""));
            // North and S1 both match the one saved result, while South or S2 each exclude it.
            Assert.Equal(1, count("North", "S1"));
            Assert.Equal(0, count("South", ""));
            Assert.Equal(0, count("", "S2"));
        }

        [Fact]
        public void FilterSavesItsColumnsAndDeletesTheColumnsRemovedFromIt()
        {
            var filter = Filter.New();
            filter.Name = "Filter C";
            filter.TableName = "Site";
            foreach (var name in new[] { "Name", "Code" })
            {
                var column = FilterColumn.New();
                column.Column = name;
                column.ColumnFilter = "x";
                filter.Columns.Add(column);
            }
            filter.Save();

            var read = Filter.List("TableName = @TableName", "@TableName", "Site").Single(f => f.Name == "Filter C");
            Assert.Equal(new[] { "Code", "Name" }, read.Columns.Select(c => c.Column).OrderBy(c => c));
            // Clearing the in-memory columns and saving is expected to delete Name and Code from
            // the database, leaving only City.
            read.Columns.Clear();
            var city = FilterColumn.New();
            city.Column = "City";
            read.Columns.Add(city);
            read.Save();

            Assert.Equal("City", FilterColumn.List("Filter = @Filter", "@Filter", filter).Single().Column);
            // The original filter instance records no error from the save made through the other
            // instance.
            Assert.Null(filter.Error);
        }

        [Fact]
        public void DeletingAFilterThatASitesLayerUsesLeavesTheLayerUnfiltered()
        {
            var filter = Filter.New();
            filter.Name = "Northern district";
            filter.TableName = "Site";
            var column = FilterColumn.New();
            column.Column = "AdministrativeRegion";
            column.ColumnFilter = "north";
            filter.Columns.Add(column);
            var siteLayer = SiteMapLayer.New();
            siteLayer.Layer = MapLayer.New();
            // Takes the first stored marker, so the initializer must seed at least one.
            siteLayer.Marker = SiteLayerMarker.List().FirstItem;
            siteLayer.Filter = filter;
            // The same filter fills both slots, so one delete has to clear both references.
            siteLayer.AdditionalFilter = filter;
            siteLayer.Save();

            // As FiltersListViewModel.Delete does: the columns first, then the filter.
            filter.Columns.DeleteAll();
            filter.Delete();

            Assert.Null(Filter.ReadFirst("Name = @Name", "@Name", "Northern district"));
            var read = SiteMapLayer.ReadFirst("Id = @Id", "@Id", siteLayer.Id);
            // Both references are expected to be cleared, rather than blocking the delete the way
            // a facility type in use does.
            Assert.Null(read.Filter);
            Assert.Null(read.AdditionalFilter);
        }

        [Fact]
        public void MapLayerChildSharesTheKeyOfItsLayer()
        {
            var siteLayer = SiteMapLayer.New();
            siteLayer.Layer = MapLayer.New();
            siteLayer.Layer.Name = "Layer D";
            siteLayer.Layer.Order = 3;
            siteLayer.Marker = SiteLayerMarker.List().FirstItem;
            siteLayer.Save();

            // The child gets no key of its own and takes its MapLayer's Id.
            Assert.Equal(siteLayer.Layer.Id, siteLayer.Id);
            var layer = MapLayer.ReadFirst("Name = @Name", "@Name", "Layer D");
            Assert.Equal(3, layer.Order);
            // The layer reaches the same marker through its SiteLayer relation.
            Assert.Equal(siteLayer.Marker, layer.SiteLayer.Marker);
        }

        [Fact]
        public void OptimizationResultKeysFollowTheirRelations()
        {
            var run = OptimizationRun.New();
            run.Name = "Run E";
            var optimizationSite = OptimizationSite.New();
            optimizationSite.OptimizationRun = run;
            optimizationSite.Save();
            var result = OptimizationResult.New();
            result.OptimizationRun = run;
            result.Site = optimizationSite;
            // With no test site, the nullable key stays null while the other keys follow their
            // related records' Ids.
            result.TestSite = null;
            result.Save();

            var read = OptimizationResult.ReadFirst("OptimizationRun = @OptimizationRun", "@OptimizationRun", run);
            Assert.Equal(run.Id, read.OptimizationRunId);
            Assert.Equal(optimizationSite.Id, read.SiteId);
            Assert.Null(read.TestSiteId);
            // RunName is read through the run relation.
            Assert.Equal("Run E", read.RunName);
        }

        private static void SaveFacilityType(string name)
        {
            var facilityType = FacilityType.New();
            facilityType.Name = name;
            facilityType.Save();
        }

        [Fact]
        public void AnInnerTransactionEndedWithoutCommitRollsBackTheOuterOne()
        {
            using (var outer = new CSTransaction(IsolationLevel.ReadCommitted))
            {
                SaveFacilityType("Outer");
                // The inner transaction is disposed without Commit. That is expected to roll back
                // the outer one as well, so even Outer and After, saved around it, are gone.
                using (new CSTransaction(IsolationLevel.ReadCommitted))
                    SaveFacilityType("Inner");
                SaveFacilityType("After");
                outer.Commit();
            }

            Assert.Empty(FacilityType.List("Name = @Outer or Name = @Inner or Name = @After", "@Outer", "Outer", "@Inner", "Inner", "@After", "After"));
        }

        /// <summary>
        /// Properties are filled from result columns of the same name, which is why the query
        /// aliases PregnantWomen as Patients.
        /// </summary>
        private class PatientsRow
        {
            public string Name { get; set; }
            public double Latitude { get; set; }
            public double Patients { get; set; }
        }

        [Fact]
        public void RawQueriesMapColumnsByNameAndNullToZero()
        {
            var site = NewSite("F1", null, null);
            site.PregnantWomen = 7;
            site.Save();

            var row = CSDatabase.RunQuery<PatientsRow>("SELECT Name, Latitude, PregnantWomen as Patients FROM Site WHERE PregnantWomen > 0").Single();
            // Latitude was never set and reads as 0.
            Assert.Equal(("Site F1", 0d, 7d), (row.Name, row.Latitude, row.Patients));
            Assert.Contains("F1", CSDatabase.GetScalarList<string>("SELECT Code FROM Site WHERE Id = @Id", "@Id", site.Id));
            // A query with a newline and spaces before SELECT is expected to work the same.
            Assert.Contains("F1", CSDatabase.GetScalarList<string>("\n SELECT\nCode FROM Site WHERE Id = @Id", "@Id", site.Id));
        }
    }
}
