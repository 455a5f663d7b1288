/*
 * Maps one row of an optimization run's output to the OptimizationResult table: a site, a test
 * site, a test type, a Distance and a Time. Both site links point at OptimizationSite rows, and
 * the ISite-typed Site and TestSite wrappers expose them through ISiteLinkage, the same shape
 * ReferralLinkage gives over Site. Run and site details are read through the prefetched links.
 * Distance is held in kilometres, with a miles view converting both ways.
 */
using System;
using FluentValidation.Attributes;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Data.Validation;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
    [MapTo("OptimizationResult")]
    [Validator(typeof(OptimizationResultValidator))]
    public abstract class OptimizationResult : EntityBase<OptimizationResult>, ISiteLinkage
    {
        [ManyToOne(LocalKey= "OptimizationRunId", ForeignKey = "Id"),Prefetch]
        public abstract OptimizationRun OptimizationRun { get; set; }

        /// <summary>
        /// OptimizationRunId is the same column the OptimizationRun link uses as its local key,
        /// exposed for direct reads.
        /// </summary>
        public abstract int OptimizationRunId { get; set; } 

        [ManyToOne(LocalKey = "SiteId", ForeignKey = "Id"), Prefetch]
        public abstract OptimizationSite SiteModel { get; set; }

        [ManyToOne(LocalKey = "TestSiteId", ForeignKey = "Id")]
        [Prefetch]
        public abstract OptimizationSite TestSiteModel { get; set; }

        public abstract string TestType { get; set; }
        public abstract double Distance { get; set; }
        public abstract string Time { get; set; }

        #region Dynamic Properties

        public string RunName
        {
            // RunName, RunTimestamp, SiteName and SiteCode read through their links without a null
            // check, so those links must be set.
            get { return OptimizationRun.Name; }
        }

        public DateTime RunTimestamp
        {
            get { return OptimizationRun.Timestamp; }
        }

        public string SiteName
        {
            get { return SiteModel.Name; }
        }

        public string SiteCode
        {
            get { return SiteModel.Code; }
        }

        public string TestSiteName
        {
            // Only the test-site values check for null, returning an empty string when no test
            // site is linked.
            get { return TestSiteModel != null ? TestSiteModel.Name : string.Empty; }
        }

        public string TestSiteCode
        {
            get { return TestSiteModel != null ? TestSiteModel.Code : string.Empty; }
        }


        public double DistanceInMiles
        {
            get
            {
                // Divides by KmInMile and rounds to three places; a quotient of 6.21371 reads as
                // 6.214.
                return Math.Round(this.Distance / UniversalConsts.KmInMile, 3);
            }

            set
            {
                // The setter stores the unrounded product, so a value set with more than three
                // decimals reads back rounded to three.
                Distance = value * UniversalConsts.KmInMile;
            }
        }
        /// <summary>
        /// These setters cast, so assigning any ISite that is not an OptimizationSite
        /// throws InvalidCastException.
        /// </summary>
        public ISite TestSite
        {
            get { return TestSiteModel; }
            set { TestSiteModel = (OptimizationSite)value; }
        }

        public ISite Site
        {
            get { return SiteModel; }
            // A null value passes the cast and sets SiteModel to null.
            set { SiteModel = (OptimizationSite) value; }
        }

        /// <summary>
        /// TestSiteId and SiteId are the nullable raw keys behind TestSiteModel and SiteModel.
        /// </summary>
        public abstract int? TestSiteId { get; set; }

        public abstract int? SiteId { get; set; }

        #endregion
    }
}
