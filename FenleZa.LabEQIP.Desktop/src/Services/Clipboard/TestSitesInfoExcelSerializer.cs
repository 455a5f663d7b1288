/*
 * Converts a 19-column row into a new TestSitesInfo and back. The columns are site, test type, a
 * Yes/No exclusion flag, monthly usage, three equipment groups of name, serial, manufacture date
 * and install date, and three notes. Site, test type and all three equipment names must resolve
 * through GetNext, and the flag and usage must parse; otherwise ConstructEntity returns null and
 * the row counts as failed. Serials, dates and notes are optional.
 */
using FenleZa.LabEQIP.Data.Entities;
using System.Collections.Generic;

namespace FenleZa.LabEQIP.Desktop.Services.Clipboard {
    public class TestSitesInfoExcelSerializer : ExcelSerializerBase<TestSitesInfo> {
        protected override TestSitesInfo ConstructEntity(IEnumerable<string> fields) {
            var enumerator = fields.GetEnumerator();
            enumerator.Reset();

            var r = TestSitesInfo.New();
            r.Site = GetNext<Site>(enumerator);
            if (r.Site == null) return null;

            r.TestType = GetNext<TestType>(enumerator);
            if (r.TestType == null) return null;

            // Only yes or no, in any letter case, is accepted; a blank cell or another word such
            // as Y rejects the row.
            var isExcluded = GetNextYesNo(enumerator);
            if (!isExcluded.HasValue) return null;
            r.IsExcluded = isExcluded.Value;

            // Monthly usage must be a whole number; 12.5 fails int.TryParse and rejects the row.
            var monthUsage = GetNextInt(enumerator);
            if (!monthUsage.HasValue) return null;
            r.MonthUsage = monthUsage.Value;

            r.PrimaryEquip = GetNext<Equipment>(enumerator);
            if (r.PrimaryEquip == null) return null;

            r.PrimaryEquipSerial = GetNextString(enumerator);
            // Dates are optional: a blank or unparseable cell stores null, and the row is still
            // accepted.
            r.PrimaryEquipMfgDate = GetNextDateTime(enumerator);
            r.PrimaryEquipInstallDate = GetNextDateTime(enumerator);

            // Secondary and tertiary equipment are as mandatory as the primary, so every row needs
            // three equipment names that resolve.
            r.SecondaryEquip = GetNext<Equipment>(enumerator);
            if (r.SecondaryEquip == null) return null;

            r.SecondaryEquipSerial = GetNextString(enumerator);
            r.SecondaryEquipMfgDate = GetNextDateTime(enumerator);
            r.SecondaryEquipInstallDate = GetNextDateTime(enumerator);

            r.TertiaryEquip = GetNext<Equipment>(enumerator);
            if (r.TertiaryEquip == null) return null;

            r.TertiaryEquipSerial = GetNextString(enumerator);
            r.TertiaryEquipMfgDate = GetNextDateTime(enumerator);
            r.TertiaryEquipInstallDate = GetNextDateTime(enumerator);

            r.Notes1 = GetNextString(enumerator);
            r.Notes2 = GetNextString(enumerator);
            r.Notes3 = GetNextString(enumerator);

            return r;
        }

        protected override IEnumerable<string> GetFields(TestSitesInfo testSitesInfo) {
            yield return testSitesInfo.Site.Name;
            yield return testSitesInfo.TestType.Name;
            // Written as Yes or No so that GetNextYesNo can read it back.
            yield return testSitesInfo.IsExcluded ? "Yes" : "No";
            yield return testSitesInfo.MonthUsage.ToString();

            yield return testSitesInfo.PrimaryEquip.Name;
            yield return testSitesInfo.PrimaryEquipSerial;
            // A missing date exports as an empty cell, which GetNextDateTime turns back into null;
            // a present date uses the current culture's short date format.
            yield return testSitesInfo.PrimaryEquipMfgDate.HasValue ? testSitesInfo.PrimaryEquipMfgDate.Value.ToShortDateString() : string.Empty;
            yield return testSitesInfo.PrimaryEquipInstallDate.HasValue ? testSitesInfo.PrimaryEquipInstallDate.Value.ToShortDateString() : string.Empty;

            yield return testSitesInfo.SecondaryEquip.Name;
            yield return testSitesInfo.SecondaryEquipSerial;
            yield return testSitesInfo.SecondaryEquipMfgDate.HasValue ? testSitesInfo.SecondaryEquipMfgDate.Value.ToShortDateString() : string.Empty;
            yield return testSitesInfo.SecondaryEquipInstallDate.HasValue ? testSitesInfo.SecondaryEquipInstallDate.Value.ToShortDateString() : string.Empty;

            yield return testSitesInfo.TertiaryEquip.Name;
            yield return testSitesInfo.TertiaryEquipSerial;
            yield return testSitesInfo.TertiaryEquipMfgDate.HasValue ? testSitesInfo.TertiaryEquipMfgDate.Value.ToShortDateString() : string.Empty;
            yield return testSitesInfo.TertiaryEquipInstallDate.HasValue ? testSitesInfo.TertiaryEquipInstallDate.Value.ToShortDateString() : string.Empty;

            yield return testSitesInfo.Notes1;
            yield return testSitesInfo.Notes2;
            yield return testSitesInfo.Notes3;
        }
    }
}
