/*
 * Checks entity validation through the property indexer and IsValid, uniqueness judged against an
 * explicit list by ValidationProcessor, and text conversion by TimeSpanConverter. Expected
 * messages are built from the StringResources templates, so the assertions follow whatever the
 * resource text says. Saved rows go to the database that the fixture starts, and the distinct
 * codes V1 to V4 keep one test's rows from clashing with another's.
 */
namespace FenleZa.LabEQIP.Tests
{
    using System;
    using FenleZa.LabEQIP.Common;
    using FenleZa.LabEQIP.Data.Entities;
    using FenleZa.LabEQIP.Data.Validation;
    using FenleZa.LabEQIP.Data.Validation.Converters;
    using Xunit;

    [Collection("Database")]
    public class ValidationTests
    {
        public ValidationTests(DatabaseFixture database)
        {
            database.Start();
        }

        private static Site NewSite(string code)
        {
            var site = Site.New();
            site.Name = "Site " + code;
            site.Code = code;
            return site;
        }

        [Fact]
        public void SiteValidatorReportsMissingNameDuplicateCodeAndLatitudeOutOfRange()
        {
            // Saving V1 first makes the unsaved second V1 a duplicate; the indexer returns the
            // error text for the property it is given.
            NewSite("V1").Save();
            var site = NewSite("V1");
            site.Name = string.Empty;
            site.Latitude = 95;

            Assert.Equal(string.Format(StringResources.Validation_Required, "Name"), site["Name"]);
            Assert.Equal(string.Format(StringResources.Validation_Unique, "Code"), site["Code"]);
            // The range template is filled with the property name and the bounds -90 and 90.
            Assert.Equal(string.Format(StringResources.Validation_Range, "Latitude", -90, 90), site["Latitude"]);
            Assert.False(site.IsValid);
        }

        [Fact]
        public void UniquenessIsJudgedAgainstAGivenListInsteadOfTheDatabase()
        {
            // V2 counts as a duplicate only because it is in the given list, since nothing is
            // saved; null for V3 means no error.
            var processor = new ValidationProcessor<Site>(new[] { NewSite("V2") });

            Assert.Equal(string.Format(StringResources.Validation_Unique, "Code"), processor.GetErrorsMessage(NewSite("V2"), "Code"));
            Assert.Null(processor.GetErrorsMessage(NewSite("V3"), "Code"));
        }

        [Fact]
        public void OptimizationSiteCodeIsJudgedAmongOptimizationSitesNotSites()
        {
            // A saved Site with code V4 does not make an OptimizationSite with the same code
            // invalid.
            NewSite("V4").Save();
            var copy = OptimizationSite.New();
            copy.Name = "Site V4";
            copy.Code = "V4";

            Assert.True(copy.IsValid);
        }

        [Fact]
        public void EquipmentMustBeUniqueByNameAndTestType()
        {
            var testType = TestType.New();
            testType.Name = "Type V";
            var stored = Equipment.New();
            stored.Name = "Analyzer";
            stored.TestType = testType;
            stored.Save();
            var duplicate = Equipment.New();
            duplicate.Name = "Analyzer";
            duplicate.TestType = testType;

            Assert.Equal(string.Format(StringResources.Validation_Unique, "Name and Test Type"), duplicate["Name"]);
            // The stored equipment is not reported as a duplicate of itself.
            Assert.Null(stored["Name"]);
        }

        [Fact]
        public void TimeSpanConverterParsesAndFormatsDaysHoursAndMinutes()
        {
            // Units may come in any order, with surrounding spaces and an upper-case D: 1 day, 2
            // hours and 30 minutes.
            Assert.Equal(new TimeSpan(1, 2, 30, 0), TimeSpanConverter.ConvertToTimeSpan(" 30m 1D 2h"));
            Assert.Equal(TimeSpan.Zero, TimeSpanConverter.ConvertToTimeSpan("<1m"));
            // Output uses lower-case units in day, hour, minute order, each followed by a space,
            // including the last.
            Assert.Equal("1d 2h 30m ", TimeSpanConverter.ConvertToString(new TimeSpan(1, 2, 30, 0)));
            // Twenty seconds is under a minute, so it formats as "<1m", and that text parses back
            // to zero.
            Assert.Equal("<1m", TimeSpanConverter.ConvertToString(TimeSpan.FromSeconds(20)));
        }

        [Fact]
        public void TimeSpanConverterRejectsARepeatedUnitAndUnknownText()
        {
            // A repeated day unit raises the days-specific message, while an unrecognised word
            // like "hours" raises the general format message.
            Assert.Equal(StringResources.IncorrectTimeFormatDays, Assert.Throws<FormatException>(() => TimeSpanConverter.ConvertToTimeSpan("1d 2d")).Message);
            Assert.Equal(StringResources.Validation_TimeFormat, Assert.Throws<FormatException>(() => TimeSpanConverter.ConvertToTimeSpan("2 hours")).Message);
        }
    }
}
