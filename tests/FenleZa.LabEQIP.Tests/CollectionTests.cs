/*
 * Tests that a predicate-filtered entity list follows saves made through another instance of the
 * same record, and that a table row's edit can be cancelled. Each test restarts the shared
 * database through the fixture before it runs.
 */
namespace FenleZa.LabEQIP.Tests
{
    using FenleZa.LabEQIP.Data.Entities;
    using FenleZa.LabEQIP.Desktop.ViewModel;
    using FenleZa.LabEQIP.Desktop.ViewModel.EntityViewModels;
    using Xunit;

    /// <summary>
    /// The live lists of entities and the rows of the editable tables. The editable lists save
    /// through code that shows a WPF message box on error, which cannot load here.
    /// </summary>
    [Collection("Database")]
    public class CollectionTests
    {
        public CollectionTests(DatabaseFixture database)
        {
            database.Start();
        }

        private static TestType SaveTestType(string name)
        {
            var testType = TestType.New();
            testType.Name = name;
            testType.Save();
            return testType;
        }

        [Fact]
        public void ASavedCopyTakesTheListedEntitysPlaceAndLeavesOnceTheFilterFailsIt()
        {
            var id = SaveTestType("Q1").Id;
            var list = new EntitiesObservableCollection<TestType>(t => t.Name.StartsWith("Q"));
            var names = new ConvertingObservableCollection<TestType, string>(list, t => t.Name);
            // A second instance read from the database for the same Id. The list is expected to
            // show this copy's saved name, though it listed a different instance.
            var copy = TestType.ReadFirst("Id = @Id", "@Id", id);

            copy.Name = "Q2";
            copy.Save();
            Assert.Equal(new[] { "Q2" }, names);

            // R2 no longer starts with Q, so the record drops out of the list and out of the
            // converted names built on it.
            copy.Name = "R2";
            copy.Save();
            Assert.Empty(list);
            Assert.Empty(names);
        }

        [Fact]
        public void CancellingARowEditRestoresTheValuesItBeganWith()
        {
            var row = new TestTypeViewModel(SaveTestType("Before"));

            row.BeginEdit();
            row.Name = "During";
            // The nested BeginEdit must not take a new snapshot: cancel restores Before, not
            // During.
            row.BeginEdit();
            row.Name = "Later";
            row.CancelEdit();

            Assert.Equal("Before", row.Model.Name);
        }
    }
}
