/*
 * Wires the folders, connection string, migrations provider, updater and initializer as a program
 * start does. It then checks the tables, the recorded database version, the seeded test types and
 * the settings store. Start builds every part anew on each call, so two calls in one test model
 * two program starts on the same file. Migrations are supplied as generated resources whose names
 * carry their date. Dispose removes the temporary folder and the database in it.
 */
namespace FenleZa.LabEQIP.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using FenleZa.LabEQIP.Common;
    using FenleZa.LabEQIP.Common.Interfaces;
    using FenleZa.LabEQIP.Data.Database;
    using FenleZa.LabEQIP.Data.Entities;
    using FenleZa.LabEQIP.Data.Entities.Settings;
    using Xunit;

    /// <summary>
    /// Each test starts the program's database on a fresh file. CSConfig's data provider is
    /// global, so every test class that sets it shares the "Database" collection.
    /// </summary>
    [Collection("Database")]
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// Migration names end in a date, and the database version is expected to become that date:
        /// 2020-01-01 here.
        /// </summary>
        private const string Migration2020 = "Migration20200101.sql";
        private const string Migration2021 = "Migration20210101.sql";
        private readonly TemporaryFolders _folders = new TemporaryFolders();

        [Fact]
        public void FirstStartCreatesEveryMappedTableAndMarksTheDatabaseLatest()
        {
            // A first start builds the schema from the mapped entities and stamps the newest
            // migration's date. The migration's Extra table is not expected, as the table
            // comparison below shows.
            Assert.True(Start(Migration2020));

            // Collects the table name from each MapToAttribute in the entities assembly, matched
            // by attribute name, as the expected set of tables.
            var mappedTables = typeof(Site).Assembly.GetTypes()
                .SelectMany(t => t.GetCustomAttributesData())
                .Where(a => a.AttributeType.Name == "MapToAttribute")
                .Select(a => (string)a.ConstructorArguments[0].Value);
            Assert.Equal(mappedTables.OrderBy(n => n), TableNames().OrderBy(n => n));
            Assert.Equal(new DateTime(2020, 1, 1), new SettingsManager().System_DatabaseVersion);
            var testTypes = TestType.List().ToList();
            Assert.Equal(new[] { "CD4", "Viral Load", "EID" }, testTypes.Select(t => t.Name));
            // The seeded rows carry flags marking which one is the CD4, the viral load and the EID
            // type, in that order.
            Assert.True(testTypes[0].IsCD4 && testTypes[1].IsViralLoad && testTypes[2].IsEID);
        }

        [Fact]
        public void LaterStartAppliesOnlyTheNewerMigration()
        {
            Start(Migration2020);

            // The second start sees version 2020-01-01 and runs only the 2021 script. The first
            // start skipped the 2020 script, so Extra20200101 never exists.
            Assert.True(Start(Migration2020, Migration2021));

            Assert.Contains("Extra20210101", TableNames());
            Assert.DoesNotContain("Extra20200101", TableNames());
            Assert.Equal(new DateTime(2021, 1, 1), new SettingsManager().System_DatabaseVersion);
        }

        [Fact]
        public void SettingsManagerStoresASettingAndReadsItBack()
        {
            Start();
            var settings = new SettingsManager();
            // A setting never written reads as its default, Kilometers here.
            Assert.Equal(UnitsOfMeasure.Kilometers, settings.Optimization_UnitsOfMeasure);

            settings.Optimization_UnitsOfMeasure = UnitsOfMeasure.Miles;

            // A fresh SettingsManager reads the stored value, so the setter writes through to the
            // database.
            Assert.Equal(UnitsOfMeasure.Miles, new SettingsManager().Optimization_UnitsOfMeasure);
        }

        [Fact]
        public void SettingsManagerRejectsAnInvalidValueAndKeepsTheDefault()
        {
            Start();

            Assert.Throws<ArgumentException>(() => new SettingsManager().Optimization_CircuityFactor = 0.5);

            // The rejected 0.5 is not stored, and the default 1.2 still reads back.
            Assert.Equal(1.2, new SettingsManager().Optimization_CircuityFactor);
        }

        [Fact]
        public void SettingsManagerJudgesFractionsAlikeUnderACommaDecimalCulture()
        {
            Start();
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes 12.5 as "12,5". The stored value and the range check are expected to
            // behave as they do without a comma culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                new SettingsManager().Optimization_HivPrevalencePercent = 12.5;
                Assert.Throws<ArgumentException>(() => new SettingsManager().Optimization_CircuityFactor = 0.5);
            }
            finally
            {
                // CurrentCulture belongs to the thread and would otherwise carry into later tests
                // run on it.
                CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal(12.5, new SettingsManager().Optimization_HivPrevalencePercent);
        }

        public void Dispose()
        {
            Directory.Delete(_folders.AppDataFolder, true);
        }

        /// <summary>
        /// One program start as the Bootstrapper wires it; each named migration creates a table
        /// named after its date.
        /// </summary>
        private bool Start(params string[] migrations)
        {
            var resources = new ResourcesWithMigrations(migrations);
            var connectionStrings = new ConnectionStringProvider(_folders);
            var updater = new DatabaseUpdater(new MigrationsProvider(resources), new SettingsManager(), connectionStrings);
            return new DatabaseInitializer(_folders, resources, connectionStrings, updater).Initialize();
        }

        private List<string> TableNames()
        {
            using (var connection = new SQLiteConnection(new ConnectionStringProvider(_folders).ConnectionString))
            {
                connection.Open();
                var command = connection.CreateCommand();
                // sqlite_sequence is SQLite's own table for AUTOINCREMENT counters, not a mapped
                // entity.
                command.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table' AND name <> 'sqlite_sequence'";
                using (var reader = command.ExecuteReader())
                {
                    var names = new List<string>();
                    while (reader.Read())
                        names.Add(reader.GetString(0));
                    return names;
                }
            }
        }

        /// <summary>
        /// The program's embedded resources plus the named migrations.
        /// </summary>
        private class ResourcesWithMigrations : IResourcesLocator
        {
            private readonly ResourcesLocator _programResources = new ResourcesLocator();
            private readonly string[] _migrations;

            public ResourcesWithMigrations(string[] migrations)
            {
                _migrations = migrations;
            }

            public Resource GetResource(string resourceName)
            {
                // Gives the first resource whose name equals the request, or null when none does.
                return GetResources(name => name == resourceName).FirstOrDefault();
            }

            public IEnumerable<Resource> GetResources(Predicate<string> pattern)
            {
                // Program resources come first, then each migration name passing the predicate
                // becomes a one-statement script. For Migration20200101.sql, Substring(9, 8) takes
                // 20200101, so the script creates table Extra20200101.
                return _programResources.GetResources(pattern).Concat(_migrations.Where(name => pattern(name)).Select(name => new Resource
                {
                    Name = name,
                    Content = new MemoryStream(Encoding.UTF8.GetBytes($"CREATE TABLE Extra{name.Substring(9, 8)} (Id INTEGER);"))
                }));
            }
        }
    }
}
