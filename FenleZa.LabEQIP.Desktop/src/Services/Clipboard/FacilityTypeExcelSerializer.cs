/*
 * Maps a row to a new FacilityType whose Name is the trimmed first cell, ignoring any further
 * columns, and exports the name back as a single column.
 */
using FenleZa.LabEQIP.Data.Entities;
using System.Collections.Generic;

namespace FenleZa.LabEQIP.Desktop.Services.Clipboard {
    public class FacilityTypeExcelSerializer : ExcelSerializerBase<FacilityType> {
        protected override FacilityType ConstructEntity(IEnumerable<string> fields) {
            var enumerator = fields.GetEnumerator();
            enumerator.Reset();

            var r = FacilityType.New();
            r.Name = GetNextString(enumerator);

            return r;
        }

        protected override IEnumerable<string> GetFields(FacilityType facilityType) {
            yield return facilityType.Name;
        }
    }
}
