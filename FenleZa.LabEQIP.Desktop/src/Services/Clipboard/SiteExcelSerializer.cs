/*
 * Converts a 24-column spreadsheet row into a new Site and back, with the same column order both
 * ways. Import reads seven text columns, resolves facility type and level by name, requires
 * parseable latitude and longitude, then reads nine staff counts, accreditation and three notes.
 * Any required column that is missing, unparseable or resolves to null makes ConstructEntity
 * return null, which GetEntities counts as a failed row.
 */
using FenleZa.LabEQIP.Data.Entities;
using System.Collections.Generic;

namespace FenleZa.LabEQIP.Desktop.Services.Clipboard {
    public class SiteExcelSerializer : ExcelSerializerBase<Site> {
        protected override Site ConstructEntity(IEnumerable<string> fields) {
            var enumerator = fields.GetEnumerator();
            enumerator.Reset();

            var r = Site.New();
            r.Name = GetNextString(enumerator);
            r.Code = GetNextString(enumerator);
            r.Address = GetNextString(enumerator);
            r.City = GetNextString(enumerator);
            r.AdministrativeDistrict = GetNextString(enumerator);
            r.AdministrativeRegion = GetNextString(enumerator);
            r.AdministrativeZone = GetNextString(enumerator);

            // Facility type and level are mandatory: a null lookup rejects the whole row instead
            // of leaving the reference unset.
            var facilityType = GetNext<FacilityType>(enumerator);
            if (facilityType == null) return null;
            r.FacilityType = facilityType;

            var facilityLevel = GetNext<FacilityLevel>(enumerator);
            if (facilityLevel == null) return null;
            r.FacilityLevel = facilityLevel;

            // Coordinates are parsed with double.TryParse under the current culture, so a blank or
            // non-numeric cell such as N/A rejects the row.
            var latitude = GetNextDouble(enumerator);
            if (latitude == null) return null;
            r.Latitude = latitude.Value;
            
            var longitude = GetNextDouble(enumerator);
            if (longitude == null) return null;
            r.Longitude = longitude.Value;
            
            // Staff counts are optional: GetValueOrDefault turns a blank or non-numeric cell into
            // 0, so "two" stores 0 and the row is still accepted.
            r.PhlebotomistHealthCareAuxiliary = GetNextInt(enumerator).GetValueOrDefault();
            r.LabAssistant = GetNextInt(enumerator).GetValueOrDefault();
            r.LabTechnician = GetNextInt(enumerator).GetValueOrDefault();
            r.LabScientist = GetNextInt(enumerator).GetValueOrDefault();
            r.LabQA = GetNextInt(enumerator).GetValueOrDefault();
            r.LabSafety = GetNextInt(enumerator).GetValueOrDefault();
            r.LabLogisticsManager = GetNextInt(enumerator).GetValueOrDefault();
            r.Pathologist = GetNextInt(enumerator).GetValueOrDefault();
            r.Consultant = GetNextInt(enumerator).GetValueOrDefault();
            // Text columns never fail; a missing trailing cell becomes an empty string, so rows
            // copied without the notes columns still import.
            r.Accreditation = GetNextString(enumerator);
            
            r.Notes1 = GetNextString(enumerator);
            r.Notes2 = GetNextString(enumerator);
            r.Notes3 = GetNextString(enumerator);

            return r;
        }

        protected override IEnumerable<string> GetFields(Site site) {
            yield return site.Name;
            yield return site.Code;
            yield return site.Address;
            yield return site.City;
            yield return site.AdministrativeDistrict;
            yield return site.AdministrativeRegion;
            yield return site.AdministrativeZone;
            // FacilityType is exported by Name, the same text GetNext matches on import. Numbers
            // use current-culture ToString, which double.TryParse reads back under the same
            // culture.
            yield return site.FacilityType.Name;
            yield return site.FacilityLevel.ToString();
            yield return site.Latitude.ToString();
            yield return site.Longitude.ToString();
            yield return site.PhlebotomistHealthCareAuxiliary.ToString();
            yield return site.LabAssistant.ToString();
            yield return site.LabTechnician.ToString();
            yield return site.LabScientist.ToString();
            yield return site.LabQA.ToString();
            yield return site.LabSafety.ToString();
            yield return site.LabLogisticsManager.ToString();
            yield return site.Pathologist.ToString();
            yield return site.Consultant.ToString();
            yield return site.Accreditation;
            yield return site.Notes1;
            yield return site.Notes2;
            yield return site.Notes3;
        }
    }
}
