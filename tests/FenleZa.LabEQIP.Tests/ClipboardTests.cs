/*
 * Each test saves rows through the database fixture, turns an entity into cells with a
 * serializer's GetFields, then feeds those cells back to its ConstructEntity and compares the two
 * entities. The SiteRows and ResultRows subclasses make that round trip possible without the
 * clipboard itself. The tests in the Database collection share the default SimpleIoc container, so
 * the result test replaces the ISettingsManager registration before it builds anything.
 */
namespace FenleZa.LabEQIP.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FenleZa.LabEQIP.Data.Entities;
    using FenleZa.LabEQIP.Data.Entities.Settings;
    using FenleZa.LabEQIP.Desktop.Services.Clipboard;
    using GalaSoft.MvvmLight.Ioc;
    using Xunit;

    /// <summary>
    /// Rows of the site table as copy writes their cells and paste reads them back. Joining the
    /// cells into clipboard text, and the question after bad rows, take WPF and cannot run here.
    /// </summary>
    [Collection("Database")]
    public class ClipboardTests
    {
        /// <summary>Opens the serializer's two halves to the tests.</summary>
        private class SiteRows : SiteExcelSerializer
        {
            public IEnumerable<string> Copy(Site site) => GetFields(site);

            public Site Paste(IEnumerable<string> cells) => ConstructEntity(cells);
        }

        /// <summary>Opens the optimisation result serializer's two halves to the tests.</summary>
        private class ResultRows : OptimizationResultExcelSerializer
        {
            public IEnumerable<string> Copy(OptimizationResult result) => GetFields(result);

            public OptimizationResult Paste(IEnumerable<string> cells) => ConstructEntity(cells);
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so Start runs before every test, while the
        /// fixture is shared across the Database collection.
        /// </summary>
        public ClipboardTests(DatabaseFixture database)
        {
            database.Start();
        }

        /// <summary>
        /// Saving the site also saves the new facility type and facility level it points to. Paste
        /// can then find them by name; the second test shows that a name with no stored type is
        /// rejected.
        /// </summary>
        private static Site NewSite()
        {
            var facilityType = FacilityType.New();
            facilityType.Name = "Clipboard hospital";
            var facilityLevel = FacilityLevel.New();
            facilityLevel.Name = "Clipboard level";
            var site = Site.New();
            site.Name = "Clipboard site";
            site.Code = "CB1";
            site.FacilityType = facilityType;
            site.FacilityLevel = facilityLevel;
            site.Latitude = -1.25;
            site.Longitude = 36.8;
            site.LabQA = 3;
            site.Notes3 = "last";
            site.Save();
            return site;
        }

        /// <summary>
        /// Both sides are formatted the same way, so the doubles compare equal whatever the current
        /// culture is.
        /// </summary>
        private static string Text(Site site)
        {
            return string.Join("|", site.Name, site.Code, site.FacilityType.Name, site.FacilityLevel.Name, site.Latitude, site.Longitude, site.LabQA, site.Notes3);
        }

        [Fact]
        public void APastedSiteRowReadsBackWhatCopyWrote()
        {
            var site = NewSite();
            var rows = new SiteRows();

            var pasted = rows.Paste(rows.Copy(site).ToList());

            // Paste builds a new, unsaved Site rather than returning the stored one.
            Assert.True(pasted.IsNew);
            Assert.Equal(Text(site), Text(pasted));
        }

        [Fact]
        public void PasteRejectsARowNamingNoStoredFacilityTypeButFillsMissingCountsWithZero()
        {
            var rows = new SiteRows();
            var cells = rows.Copy(NewSite()).ToList();
            // This is a separate list made before cell 7 changes, so the short row keeps the real
            // facility type name. The cells after the eleventh are dropped, and the assertion
            // below expects LabQA to read as 0.
            var shortRow = cells.Take(11).ToList();
            cells[7] = "No such type";

            Assert.Null(rows.Paste(cells));
            Assert.Equal(0, rows.Paste(shortRow).LabQA);
            Assert.Throws<NotImplementedException>(() => new ClipboardManager().GetEntities<Filter>());
        }

        private static OptimizationSite NewOptimizationSite(string name, double longitude)
        {
            var site = OptimizationSite.New();
            site.Name = name;
            site.Code = "Code of " + name;
            site.Latitude = 1;
            site.Longitude = longitude;
            site.Save();
            return site;
        }

        [Fact]
        public void APastedOptimizationResultRowReadsBackWhatCopyWroteAndAnUnassignedOneCopies()
        {
            // Any ISettingsManager left by another test in the collection is replaced with a fresh
            // SettingsManager.
            SimpleIoc.Default.Unregister<ISettingsManager>();
            SimpleIoc.Default.Register<ISettingsManager>(() => new SettingsManager());
            var result = OptimizationResult.New();
            result.Site = NewOptimizationSite("Result clinic", 2);
            result.TestSite = NewOptimizationSite("Result lab", 3);
            result.TestType = "CD4";
            result.Distance = 12.5;
            result.Time = "20m";
            var rows = new ResultRows();

            var pasted = rows.Paste(rows.Copy(result).ToList());

            // The invariant format makes 12.5 print with a dot under any culture.
            Assert.Equal("Result clinic > Result lab CD4 12.5 20m", FormattableString.Invariant($"{pasted.SiteName} > {pasted.TestSiteName} {pasted.TestType} {pasted.Distance} {pasted.Time}"));
            // A site that the run left unassigned has no test site: its four fields stay empty.
            result.TestSite = null;
            // The first four cells are the clinic's name, its code, latitude 1 and longitude 2,
            // and the ninth cell is the test type.
            Assert.Equal("Result clinic|Code of Result clinic|1|2|||||CD4", string.Join("|", rows.Copy(result).Take(9)));
        }
    }
}
