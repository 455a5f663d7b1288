/*
 * Exercises the file side of the edit screen: exporting rows to Excel or CSV, importing them back
 * as new unsaved entities, and merging imported rows into stored ones. An import that hits a bad
 * value writes an errors copy of the file with a comment on each failing cell, then throws. A
 * workbook import runs inside a transaction that is rolled back when the sheet or the merge fails.
 * Each test's files go to its own temporary folder, which Dispose deletes.
 */
namespace FenleZa.LabEQIP.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using FenleZa.LabEQIP.Common;
    using FenleZa.LabEQIP.Data.Entities;
    using FenleZa.LabEQIP.Desktop.Core;
    using FenleZa.LabEQIP.Desktop.Services.Converter;
    using FenleZa.LabEQIP.Desktop.Services.IOServices;
    using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels.EditScreen;
    using OfficeOpenXml;
    using Vici.CoolStorage;
    using Xunit;

    /// <summary>
    /// Table export, import and merge as the edit screen joins them, on the test type table.
    /// </summary>
    [Collection("Database")]
    public class ImportExportTests : IDisposable
    {
        /// <summary>
        /// The columns of Configs.TestTypesScreenConfig, which cannot be built here: its config
        /// holds a WPF colour.
        /// </summary>
        private static readonly IColumnInfo[] Columns =
        {
            new EditScreenColumn { Header = "Name", BindingProperty = typeof(TestType).GetProperty("Name") },
            new EditScreenColumn { Header = "Description", BindingProperty = typeof(TestType).GetProperty("Description") },
            new EditScreenColumn { Header = "PassingThreshold", BindingProperty = typeof(TestType).GetProperty("PassingThreshold") }
        };

        /// <summary>
        /// A new folder per test instance, created in the constructor.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "LabEQIP-io-" + Guid.NewGuid().ToString("N"));

        public ImportExportTests(DatabaseFixture database)
        {
            database.Start();
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private static TestType NewTestType(string name, string description, double passingThreshold)
        {
            var testType = TestType.New();
            testType.Name = name;
            testType.Description = description;
            testType.PassingThreshold = passingThreshold;
            return testType;
        }

        /// <summary>
        /// Flattens each test type to Name|Description|PassingThreshold, for example Trip B||0, so
        /// rows compare as strings.
        /// </summary>
        private static IEnumerable<string> Texts(IEnumerable<TestType> testTypes)
        {
            return testTypes.Select(t => string.Join("|", t.Name, t.Description, t.PassingThreshold));
        }

        private void AssertRoundTrip(IFileExport export, IFileImport<TestType> import)
        {
            // The quotes and comma in the description test CSV quoting, and the empty description
            // and zero threshold test empty and zero cells.
            var stored = new[] { NewTestType("Trip A", "Says \"hi\", twice", 1.5), NewTestType("Trip B", "", 0) };
            stored.ToList().ForEach(t => t.Save());
            var fileName = Path.Combine(_folder, "TestType" + export.FileExtension);

            // The last argument is the sheet name, which the workbook tests below open by.
            export.Export(fileName, stored, Columns, "TestType");
            var imported = import.Import(fileName, Columns).ToList();

            Assert.Equal(Texts(stored), Texts(imported));
            // Imported rows are new entities even though their names match saved ones, since
            // pairing them with stored rows is left to the merge.
            Assert.All(imported, t => Assert.True(t.IsNew));
            // A clean import writes no errors copy.
            Assert.Null(import.ErrorsFilePath);
        }

        [Fact]
        public void ExcelExportThenImportReadsTheSameRowsBack()
        {
            AssertRoundTrip(new ExcelExport(), new ExcelImport<TestType>());
        }

        [Fact]
        public void CsvExportThenImportReadsTheSameRowsBackThroughQuotesAndCommas()
        {
            AssertRoundTrip(new CsvExport(), new CsvImport<TestType>());
        }

        [Fact]
        public void MergeUpdatesTheRecordWithTheSameImportKeyAddsANewOneAndDeletesAMissingOne()
        {
            var kept = NewTestType("Merge kept", "old", 1);
            kept.Save();
            NewTestType("Merge dropped", "", 1).Save();
            var imported = new[] { NewTestType("Merge kept", "new", 2), NewTestType("Merge added", "", 3) };
            // Scoped as the edit screen scopes it, so the other tests' test types stay out.
            var mergeService = new MergeService<TestType>(t => t.Name.StartsWith("Merge "), null);

            // Merge dropped is the only scoped record missing from the import and is deleted, and
            // Merge added is inserted. Merge kept pairs with the stored record of that name and
            // keeps its Id. Its PassingThreshold, which is listed, becomes 2, while its
            // Description, which is not, stays old.
            Assert.True(mergeService.DoMerge(imported, new[] { "Name", "PassingThreshold" }));

            var merged = TestType.List().Where(t => t.Name.StartsWith("Merge ")).ToDictionary(t => t.Name);
            Assert.Equal(new[] { "Merge added", "Merge kept" }, merged.Keys.OrderBy(n => n));
            Assert.Equal(kept.Id, merged["Merge kept"].Id);
            Assert.Equal(2, merged["Merge kept"].PassingThreshold);
            Assert.Equal("old", merged["Merge kept"].Description);
        }

        [Fact]
        public void EquipmentExportedToExcelImportsBackUnchanged()
        {
            // The columns of Configs.EquipmentsScreenConfig.
            var columns = new IColumnInfo[]
            {
                new EditScreenColumn { Header = "Equipment Name", BindingProperty = typeof(Equipment).GetProperty("Name") },
                new EditScreenColumn { Header = "Test Type", BindingProperty = typeof(Equipment).GetProperty("TestType") },
                new EditScreenColumn { Header = "Daily max throughput", BindingProperty = typeof(Equipment).GetProperty("MaxThroughput") }
            };
            // Test types are written and read by name, as the Bootstrapper registers it.
            BaseModelConverter<TestType>.Register();
            // Never saved directly: both equipment rows reference this instance and are saved with
            // it.
            var testType = NewTestType("Equipment type", "", 1);
            foreach (var name in new[] { "Analyser A", "Analyser B" })
            {
                var equipment = Equipment.New();
                equipment.Name = name;
                equipment.TestType = testType;
                equipment.MaxThroughput = 10;
                equipment.Save();
            }
            // A snapshot of every equipment row with its Id, so a merge that re-created rows
            // instead of updating them would change it.
            Func<string[]> stored = () => Equipment.List().Select(e => $"{e.Id} {e.Name} {e.TestType.Name} {e.MaxThroughput}").OrderBy(e => e).ToArray();
            var before = stored();
            var fileName = Path.Combine(_folder, "Equipment.xlsx");
            // Exports every stored equipment row, not only the two saved here.
            new ExcelExport().Export(fileName, Equipment.List(), columns, "Equipment");

            var imported = new ExcelImport<Equipment>().Import(fileName, columns);

            Assert.True(new MergeService<Equipment>().DoMerge(imported, columns.Select(c => c.BindingProperty.Name)));
            // Ids, names, types and throughputs are the same after the round trip, so the merge
            // matched every row to itself.
            Assert.Equal(before, stored());
        }

        [Fact]
        public void ABadCellOfAWorkbookSheetFailsTheWholeImportAndMarksTheErrorsCopy()
        {
            NewTestType("Workbook kept", "", 1).Save();
            var fileName = Path.Combine(_folder, "Workbook.xlsx");
            // The stored test types and a new one whose threshold is "high".
            var rows = TestType.List().Concat(new[] { NewTestType("Workbook new", "", 1) }).ToList();
            new ExcelExport().Export(fileName, rows, Columns, "TestType");
            using (var package = new ExcelPackage(new FileInfo(fileName)))
            {
                package.Workbook.Worksheets["TestType"].Cells[rows.Count + 1, 3].Value = "high";
                package.Save();
            }
            var before = Texts(TestType.List()).OrderBy(t => t).ToArray();
            var copy = Path.Combine(_folder, "Workbook copy.xlsx");
            // The copy receives the error comments while the original is read.
            File.Copy(fileName, copy);

            // As DatabaseHelper imports the TestType sheet of a workbook: the sheet's errors and the
            // merge's result both count, and a failed import is rolled back.
            bool result;
            using (var transaction = new CSTransaction(System.Data.IsolationLevel.ReadCommitted))
            using (var package = new ExcelPackage(new FileInfo(copy), true))
            {
                var import = new ExcelImport<TestType>();
                var items = import.Import(fileName, package, Columns, "TestType");
                if (import.HasErrors)
                    import.HighlightErrors(copy, "TestType");
                // The merge runs even when the sheet had errors, so its writes stay inside the
                // transaction until the rollback.
                result = new TestTypeMergeService().DoMerge(items, Columns.Select(c => c.BindingProperty.Name)) && !import.HasErrors;
                if (!result)
                    transaction.Rollback();
            }

            Assert.False(result);
            Assert.Equal(before, Texts(TestType.List()).OrderBy(t => t));
            using (var package = new ExcelPackage(new FileInfo(copy)))
                Assert.NotNull(package.Workbook.Worksheets["TestType"].Cells[rows.Count + 1, 3].Comment);
        }

        [Fact]
        public void AValueThatFailsConversionIsMarkedInTheErrorsCopyAndNothingIsSaved()
        {
            var fileName = Path.Combine(_folder, "Faulty.csv");
            // Faulty B's threshold "many" is not a number, so conversion fails on that row.
            File.WriteAllText(fileName, "\"Name\",\"Description\",\"PassingThreshold\"\r\n\"Faulty A\",\"\",\"1\"\r\n\"Faulty B\",\"\",\"many\"\r\n");
            var import = new CsvImport<TestType>();

            // The import throws plain Exception after writing the errors copy.
            Assert.Throws<Exception>(() => import.Import(fileName, Columns));

            Assert.True(import.HasErrors);
            using (var package = new ExcelPackage(new FileInfo(import.ErrorsFilePath)))
            {
                // Row 3 is the second data row after the header, and column 3 is PassingThreshold.
                var cell = package.Workbook.Worksheets.First().Cells[3, 3];
                Assert.Equal("many", cell.Text);
                Assert.NotNull(cell.Comment);
            }
            // Import builds unsaved entities, so even the valid Faulty A is absent.
            Assert.DoesNotContain(TestType.List(), t => t.Name.StartsWith("Faulty "));
        }

        [Fact]
        public void ANameRepeatedInTheFileIsAnErrorOnTheLaterRow()
        {
            var fileName = Path.Combine(_folder, "Twice.xlsx");
            new ExcelExport().Export(fileName, new[] { NewTestType("Twice", "", 1), NewTestType("Twice", "", 2) }, Columns, "TestType");
            var import = new ExcelImport<TestType>();

            Assert.Throws<Exception>(() => import.Import(fileName, Columns));

            using (var package = new ExcelPackage(new FileInfo(import.ErrorsFilePath)))
            {
                var sheet = package.Workbook.Worksheets.First();
                // The first Twice is accepted, and only the repeat at sheet row 3 gets the
                // uniqueness message on its Name cell.
                Assert.Null(sheet.Cells[2, 1].Comment);
                Assert.Equal(string.Format(StringResources.Validation_Unique, "Name"), sheet.Cells[3, 1].Comment.Text);
            }
        }
    }
}
