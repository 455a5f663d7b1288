/*
 * Runs saved column filters and single filter expressions against unsaved rows through
 * FilterManager and PostfixNotationExpression. Each column's text is an expression of terms joined
 * by AND and OR. How a term compares depends on the column's type, and an unknown column matches
 * nothing.
 */
namespace FenleZa.LabEQIP.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FenleZa.LabEQIP.Data.Entities;
    using FenleZa.LabEQIP.Desktop.Services.Filter;
    using FenleZa.LabEQIP.Desktop.Services.Filter.Comparator;
    using Xunit;

    /// <summary>
    /// Saved column filters applied to rows as the map layers apply them. The editable tables
    /// apply the same filters through a WPF collection view, which cannot run here.
    /// </summary>
    [Collection("Database")]
    public class FilterTests
    {
        public FilterTests(DatabaseFixture database)
        {
            database.Start();
        }

        private static Site NewSite(string name, string region, double latitude)
        {
            var site = Site.New();
            site.Name = name;
            site.AdministrativeRegion = region;
            site.Latitude = latitude;
            return site;
        }

        [Fact]
        public void ASavedFilterKeepsTheRowsThatPassEveryColumn()
        {
            var filter = Filter.New();
            filter.Name = "Northern band";
            filter.TableName = "Site";
            // Region must contain north or east, case ignored, and latitude must lie in [0, 10). A
            // (North, 5) and D (East, 9.9) pass, B fails at 15 and C fails on South.
            foreach (var condition in new[] { new[] { "AdministrativeRegion", "north or east" }, new[] { "Latitude", ">= 0 and < 10" } })
            {
                var column = FilterColumn.New();
                column.Column = condition[0];
                column.ColumnFilter = condition[1];
                filter.Columns.Add(column);
            }
            filter.Save();
            var sites = new[] { NewSite("A", "North", 5), NewSite("B", "North", 15), NewSite("C", "South", 5), NewSite("D", "East", 9.9) };

            var saved = Filter.ReadFirst("Name = @Name", "@Name", "Northern band");
            var filterManager = new FilterManager<Site>(false);

            // A row passes only if every column of the filter passes, and the order follows the
            // input array.
            Assert.Equal(new[] { "A", "D" }, sites.Where(s => filterManager.ApplyFilter(saved.Columns, s)).Select(s => s.Name));
        }

        [Theory]
        [InlineData("alpha OR beta AND gamma", true)]
        [InlineData("(alpha OR beta) AND gamma", false)]
        [InlineData("gamma and beta or alpha", true)]
        [InlineData("alpha OR beta) AND gamma", false)]
        [InlineData("alpha) OR beta", true)]
        public void AndBindsTighterThanOrAndParenthesesRegroup(string expression, bool expected)
        {
            // Against SN-42 Alpha only alpha matches. With AND first, alpha OR (false AND false)
            // is true, while (true) AND false is false. The last two cases fix the results for
            // unbalanced parentheses.
            Assert.Equal(expected, new PostfixNotationExpression().Calculate(expression, "SN-42 Alpha", new BaseComparator()));
        }

        [Theory]
        [InlineData("PrimaryEquipSerial", "alpha", true)]
        [InlineData("PrimaryEquipSerial", "sn-_2*", true)]
        [InlineData("PrimaryEquipSerial", "= sn-42", false)]
        [InlineData("PrimaryEquipSerial", "NOTLIKE beta", true)]
        [InlineData("PrimaryEquipSerial", "NOTLIKE sn-*", false)]
        [InlineData("PrimaryEquipSerial", "= beta AND \"", false)]
        [InlineData("Notes1", "\"=", true)]
        [InlineData("PrimaryEquipSerial", "\"=", false)]
        [InlineData("MonthUsage", "2", false)]
        [InlineData("MonthUsage", "> 9", true)]
        [InlineData("MonthUsage", ">= 20 AND <= 21", false)]
        [InlineData("PrimaryEquipMfgDate", "2020-01-03", false)]
        [InlineData("PrimaryEquipMfgDate", "= 2020-01-02", true)]
        [InlineData("PrimaryEquipMfgDate", "> 2019-12-31", true)]
        [InlineData("IsExcluded", "yes", true)]
        [InlineData("IsExcluded", "= no", false)]
        [InlineData("IsExcluded", "<> false", true)]
        [InlineData("NoSuchColumn", "x", false)]
        public void EachColumnTypeComparesInItsOwnWay(string column, string expression, bool expected)
        {
            // The values cover text, null text, a number, a date with a time of day and a boolean.
            // A plain term such as alpha matches inside the text, with _ for one character and *
            // for the rest, while = needs the whole value. "2" compares as a number, so 22 fails.
            // "= 2020-01-02" matches despite the 10:30 time. Booleans accept yes, no and false.
            var info = TestSitesInfo.New();
            info.PrimaryEquipSerial = "SN-42 Alpha";
            info.Notes1 = null;
            info.MonthUsage = 22;
            info.PrimaryEquipMfgDate = new DateTime(2020, 1, 2, 10, 30, 0);
            info.IsExcluded = true;

            var filters = new Dictionary<string, string> { { column, expression } };

            Assert.Equal(expected, new FilterManager<TestSitesInfo>(false).ApplyFilter(filters, info));
        }
    }
}
