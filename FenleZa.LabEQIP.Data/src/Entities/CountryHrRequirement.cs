/*
 * Persistent record of staffing headcounts, one integer per laboratory role, linked through
 * FacilityLevelId to a facility level. The class and its properties are abstract, the form
 * Vici.CoolStorage uses for mapped objects. MapTo names the table, Validator attaches
 * CountryHrRequirementValidator, and ImportKey names FacilityLevel.
 */
using FluentValidation.Attributes;
using FenleZa.LabEQIP.Data.Entities.Attributes;
using FenleZa.LabEQIP.Data.Validation;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
	[MapTo("CountryHrRequirement")]
	[Validator(typeof(CountryHrRequirementValidator))]
	[ImportKey("FacilityLevel")]
	public abstract class CountryHrRequirement : EntityBase<CountryHrRequirement>
	{
		/// <summary>
		/// Every headcount starts at zero on a new object, so a role that is never edited is saved
		/// as zero.
		/// </summary>
		protected CountryHrRequirement() {
			PhlebotomistHealthCareAuxiliary = 0;
			LabAssistant = 0;
			LabTechnician = 0;
			LabScientist = 0;
			LabQA = 0;
			LabSafety = 0;
			LabLogisticsManager = 0;
			Pathologist = 0;
			Consultant = 0;
		}

		[ManyToOne(LocalKey = "FacilityLevelId", ForeignKey = "Id")]
		public abstract FacilityLevel FacilityLevel { get; set; }
		public abstract int PhlebotomistHealthCareAuxiliary { get; set; }
		public abstract int LabAssistant { get; set; }
		public abstract int LabTechnician { get; set; }
		public abstract int LabScientist { get; set; }
		public abstract int LabQA { get; set; }
		public abstract int LabSafety { get; set; }
		public abstract int LabLogisticsManager { get; set; }
		public abstract int Pathologist { get; set; }
		public abstract int Consultant { get; set; }
	}
}
