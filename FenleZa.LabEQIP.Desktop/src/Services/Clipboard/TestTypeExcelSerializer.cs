/*
 * Converts a three-column row of name, description and passing threshold into a new TestType, and
 * writes the same three columns back in that order.
 */
using FenleZa.LabEQIP.Data.Entities;
using System.Collections.Generic;

namespace FenleZa.LabEQIP.Desktop.Services.Clipboard {
    public class TestTypeExcelSerializer : ExcelSerializerBase<TestType> {
        protected override TestType ConstructEntity(IEnumerable<string> fields) {
            var enumerator = fields.GetEnumerator();
            enumerator.Reset();

            var r = TestType.New();
            r.Name = GetNextString(enumerator);
            r.Description = GetNextString(enumerator);

            // The threshold is the only required column: a blank or non-numeric value rejects the
            // row, while name and description may be empty.
            var passingThreshold = GetNextDouble(enumerator);
            if (passingThreshold == null) return null;
            r.PassingThreshold = passingThreshold.Value;

            return r;
        }

        protected override IEnumerable<string> GetFields(TestType testType) {
            yield return testType.Name;
            yield return testType.Description;
            yield return testType.PassingThreshold.ToString();
        }
    }
}
