/*
 * Describes one laboratory or health site as a row of the Site table, validated by SiteValidator
 * and imported by Code. Besides address, staffing counts and patient numbers, it reaches related
 * rows from both sides. Referral links and optimization results appear once keyed by SiteId and
 * once by TestSiteId, and transit time overrides appear once for each of their two site columns.
 */
using FluentValidation.Attributes;
using FenleZa.LabEQIP.Data.Entities.Attributes;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Data.Validation;
using NLog;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
	[MapTo("Site")]
	[Validator(typeof(SiteValidator))]
	[ImportKey("Code")]
	public abstract class Site : EntityBase<Site>, ISite
	{
		public abstract string Name { get; set; }
		public abstract string Code { get; set; }
		public abstract string Address { get; set; }
		public abstract string City { get; set; }
		public abstract string AdministrativeDistrict { get; set; }
		public abstract string AdministrativeRegion { get; set; }
		public abstract string AdministrativeZone { get; set; }

		/// <summary>
		/// FacilityType and FacilityLevel are marked Prefetch, so CoolStorage loads them together
		/// with the site instead of on first access.
		/// </summary>
		[ManyToOne(LocalKey = "FacilityTypeId", ForeignKey = "Id")]
		[Prefetch]
		public abstract FacilityType FacilityType { get; set; }

		[ManyToOne(LocalKey = "FacilityLevelId", ForeignKey = "Id")]
		[Prefetch]
		public abstract FacilityLevel FacilityLevel { get; set; }

		/// <summary>
		/// The coordinates stay null until set, and IsGeocoded needs both.
		/// </summary>
		public abstract double? Latitude { get; set; }
		public abstract double? Longitude { get; set; }
		public abstract int PhlebotomistHealthCareAuxiliary { get; set; }
		public abstract int LabAssistant { get; set; }
		public abstract int LabTechnician { get; set; }
		public abstract int LabScientist { get; set; }
		public abstract int LabQA { get; set; }
		public abstract int LabSafety { get; set; }
		public abstract int LabLogisticsManager { get; set; }
		public abstract int Pathologist { get; set; }
		public abstract int Consultant { get; set; }
		public abstract string Accreditation { get; set; }
		public abstract string Notes1 { get; set; }
		public abstract string Notes2 { get; set; }
		public abstract string Notes3 { get; set; }
		public abstract double PatientsOnTreatment { get; set; }
		public abstract double PatientsOnPreTreatment { get; set; }
		public abstract double PregnantWomen { get; set; }

		[OneToMany(LocalKey = "Id", ForeignKey = "SiteId")]
		public abstract CSList<EqaResult> EqaResults { get; set; }

		[OneToMany(LocalKey = "Id", ForeignKey = "SiteId")]
		public abstract CSList<TestSitesInfo> TestSitesInfos { get; set; }

		/// <summary>
		/// Reaches TestType rows through the TestSitesInfo link table, the same rows TestSitesInfos
		/// exposes as entities; TestType.Sites maps the same table with the keys swapped.
		/// </summary>
		[ManyToMany("TestSitesInfo", LocalLinkKey = "SiteId", ForeignLinkKey = "TestTypeId", Pure = true)]
		public abstract CSList<TestType> TestTypes { get; set; }

		/// <summary>
		/// ReferralLinksTo holds links whose SiteId is this site, and ReferralLinksFrom holds links
		/// whose TestSiteId is this site.
		/// </summary>
		[OneToMany(LocalKey = "Id", ForeignKey = "SiteId")]
		public abstract CSList<ReferralLinkage> ReferralLinksTo { get; set; }

		[OneToMany(LocalKey = "Id", ForeignKey = "TestSiteId")]
		public abstract CSList<ReferralLinkage> ReferralLinksFrom { get; set; }

		/// <summary>
		/// An override names two sites and this site may be either one, so its full set of
		/// overrides is TimeOverrides1 together with TimeOverrides2.
		/// </summary>
		[OneToMany(LocalKey = "Id", ForeignKey = "Site1Id")]
		public abstract CSList<TransitTimeOverride> TimeOverrides1 { get; set; }

		[OneToMany(LocalKey = "Id", ForeignKey = "Site2Id")]
		public abstract CSList<TransitTimeOverride> TimeOverrides2 { get; set; }

		/// <summary>
		/// OutputDataAsSite and OutputDataAsTestSite split optimization results by whether this
		/// site fills the SiteId or the TestSiteId column.
		/// </summary>
		[OneToMany(LocalKey = "Id", ForeignKey = "SiteId")]
		public abstract CSList<OptimizationResult> OutputDataAsSite { get; set; }

		[OneToMany(LocalKey = "Id", ForeignKey = "TestSiteId")]
		public abstract CSList<OptimizationResult> OutputDataAsTestSite { get; set; }

		/// <summary>
		/// New sites start with empty text, null coordinates and zero counts, so a fresh row has no
		/// null text columns.
		/// </summary>
		protected Site()
		{
			Name = string.Empty;
			Code = string.Empty;
			Address = string.Empty;
			City = string.Empty;
			AdministrativeDistrict = string.Empty;
			AdministrativeRegion = string.Empty;
			AdministrativeZone = string.Empty;
			Latitude = default(double?);
			Longitude = default(double?);
			PhlebotomistHealthCareAuxiliary = 0;
			LabAssistant = 0;
			LabTechnician = 0;
			LabScientist = 0;
			LabQA = 0;
			LabSafety = 0;
			LabLogisticsManager = 0;
			Pathologist = 0;
			Consultant = 0;
			Accreditation = string.Empty;
			Notes1 = string.Empty;
			Notes2 = string.Empty;
			Notes3 = string.Empty;
            PatientsOnTreatment = 0;
            PatientsOnPreTreatment = 0;
            PregnantWomen = 0;
		}

		/// <summary>
		/// True only when both coordinates hold values; a site with only one coordinate counts as
		/// not geocoded.
		/// </summary>
		public bool IsGeocoded
		{
			get
			{
				return (Latitude.HasValue && Longitude.HasValue);
			}
		}

		/// <summary>
		/// Returns Name, which is empty rather than null on a new site.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
