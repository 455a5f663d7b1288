using System;
using System.Collections.Generic;
using FenleZa.LabEQIP.Data.Entities;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Desktop.Services.Clipboard
{
    public class CountryHrRequirementExcelSerializer : ExcelSerializerBase<CountryHrRequirement>
    {
        /// <summary>
        /// Only the facility level is required; a missing level rejects the row, while every count
        /// defaults.
        /// </summary>
        protected override CountryHrRequirement ConstructEntity(IEnumerable<String> fields)
        {
            var enumerator = fields.GetEnumerator();
            enumerator.Reset();

            var equipment = CSObject<CountryHrRequirement>.New();

            equipment.FacilityLevel = GetNext<FacilityLevel>(enumerator);
            if (equipment.FacilityLevel == null)
                return null;

            // A missing or unreadable count becomes zero, so blank cells paste as zero staff
            // rather than skipping the row.
            equipment.PhlebotomistHealthCareAuxiliary = GetNextInt(enumerator).GetValueOrDefault();

            equipment.LabAssistant = GetNextInt(enumerator).GetValueOrDefault();

            equipment.LabTechnician = GetNextInt(enumerator).GetValueOrDefault();

            equipment.LabScientist = GetNextInt(enumerator).GetValueOrDefault();

            equipment.LabQA = GetNextInt(enumerator).GetValueOrDefault();

            equipment.LabSafety = GetNextInt(enumerator).GetValueOrDefault();

            equipment.LabLogisticsManager = GetNextInt(enumerator).GetValueOrDefault();

            equipment.Pathologist = GetNextInt(enumerator).GetValueOrDefault();

            equipment.Consultant = GetNextInt(enumerator).GetValueOrDefault();

            return equipment;
        }

        /// <summary>
        /// Every count is written, zeros included, in the same column order ConstructEntity reads.
        /// </summary>
        protected override IEnumerable<String> GetFields(CountryHrRequirement countryHrRequirement)
        {
            yield return countryHrRequirement.FacilityLevel.Name;
            yield return countryHrRequirement.PhlebotomistHealthCareAuxiliary.ToString();
            yield return countryHrRequirement.LabAssistant.ToString();
            yield return countryHrRequirement.LabTechnician.ToString();
            yield return countryHrRequirement.LabScientist.ToString();
            yield return countryHrRequirement.LabQA.ToString();
            yield return countryHrRequirement.LabSafety.ToString();
            yield return countryHrRequirement.LabLogisticsManager.ToString();
            yield return countryHrRequirement.Pathologist.ToString();
            yield return countryHrRequirement.Consultant.ToString();
        }
    }
}
