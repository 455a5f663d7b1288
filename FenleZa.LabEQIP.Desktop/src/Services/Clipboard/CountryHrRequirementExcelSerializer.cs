/*
 * Converts country staffing requirements between spreadsheet text cells and CountryHrRequirement
 * entities. ConstructEntity reads ten cells in order, a facility level name followed by nine staff
 * counts, into a new entity. GetFields writes the same ten columns in the same order, so a copied
 * row can be pasted back. The two methods share no state.
 */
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
            // Each read below takes the next cell in turn, so the order of these assignments fixes
            // the column layout.
            var enumerator = fields.GetEnumerator();
            enumerator.Reset();

            // The entity is created before any cell is checked and is simply dropped when the row
            // is rejected.
            var countryHrRequirement = CSObject<CountryHrRequirement>.New();

            countryHrRequirement.FacilityLevel = GetNext<FacilityLevel>(enumerator);
            if (countryHrRequirement.FacilityLevel == null)
                return null;

            // A missing or unreadable count becomes zero, so blank cells paste as zero staff
            // rather than skipping the row.
            countryHrRequirement.PhlebotomistHealthCareAuxiliary = GetNextInt(enumerator).GetValueOrDefault();

            countryHrRequirement.LabAssistant = GetNextInt(enumerator).GetValueOrDefault();

            countryHrRequirement.LabTechnician = GetNextInt(enumerator).GetValueOrDefault();

            // For example, a row with a level name and only three counts fills the first three
            // roles and leaves LabScientist through Consultant at zero.
            countryHrRequirement.LabScientist = GetNextInt(enumerator).GetValueOrDefault();

            countryHrRequirement.LabQA = GetNextInt(enumerator).GetValueOrDefault();

            countryHrRequirement.LabSafety = GetNextInt(enumerator).GetValueOrDefault();

            countryHrRequirement.LabLogisticsManager = GetNextInt(enumerator).GetValueOrDefault();

            countryHrRequirement.Pathologist = GetNextInt(enumerator).GetValueOrDefault();

            countryHrRequirement.Consultant = GetNextInt(enumerator).GetValueOrDefault();

            return countryHrRequirement;
        }

        /// <summary>
        /// Every count is written, zeros included, in the same column order ConstructEntity reads.
        /// </summary>
        protected override IEnumerable<String> GetFields(CountryHrRequirement countryHrRequirement)
        {
            // The level must be set, since its Name is read directly; on paste this name is looked
            // up again as a FacilityLevel.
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
