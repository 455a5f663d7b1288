namespace FenleZa.LabEQIP.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FenleZa.LabEQIP.Data.Entities;
    using FenleZa.LabEQIP.Desktop.Services.Clipboard;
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

        public ClipboardTests(DatabaseFixture database)
        {
            database.Start();
        }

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

            Assert.True(pasted.IsNew);
            Assert.Equal(Text(site), Text(pasted));
        }

        [Fact]
        public void PasteRejectsARowNamingNoStoredFacilityTypeButFillsMissingCountsWithZero()
        {
            var rows = new SiteRows();
            var cells = rows.Copy(NewSite()).ToList();
            var shortRow = cells.Take(11).ToList();
            cells[7] = "No such type";

            Assert.Null(rows.Paste(cells));
            Assert.Equal(0, rows.Paste(shortRow).LabQA);
            Assert.Throws<NotImplementedException>(() => new ClipboardManager().GetEntities<Filter>());
        }
    }
}
