/*
 * Maps a referral linkage, pairing a Site with a test site Site for a TestType, to the
 * ReferralLinkage table, marked with ImportKey on Site and TestType. Both sites are also exposed
 * as ISite to satisfy ISiteLinkage, the same shape OptimizationResult gives over OptimizationSite.
 */
using FluentValidation.Attributes;
using FenleZa.LabEQIP.Data.Entities.Attributes;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Data.Validation;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
    [MapTo("ReferralLinkage")]
    [Validator(typeof(ReferralLinkageValidator))]
    [ImportKey("Site", "TestType")]
    public abstract class ReferralLinkage : EntityBase<ReferralLinkage>, ISiteLinkage
    {
        [ManyToOne(LocalKey = "TestTypeId", ForeignKey = "Id")]
        [Prefetch]
        public abstract TestType TestType { get; set; }

        [ManyToOne(LocalKey = "SiteId", ForeignKey = "Id")]
        [Prefetch]
        public abstract Site SiteModel { get; set; }

        [ManyToOne(LocalKey = "TestSiteId", ForeignKey = "Id")]
        [Prefetch]
        public abstract Site TestSiteModel { get; set; }

        public ISite Site
        {
            get { return SiteModel; }
            // The cast requires a Site, so passing an OptimizationSite throws
            // InvalidCastException, while null passes and clears the link.
            set { SiteModel = (Site)value; }
        }

        public ISite TestSite
        {
            get { return TestSiteModel; }
            set { TestSiteModel = (Site)value; }
        }

        /// <summary>
        /// TestSiteId and SiteId are the nullable raw keys behind TestSiteModel and SiteModel.
        /// </summary>
        public abstract int? TestSiteId { get; set; }

        public abstract int? SiteId { get; set; }
    }
}
