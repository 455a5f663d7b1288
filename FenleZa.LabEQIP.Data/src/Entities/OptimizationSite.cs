/*
 * Maps a site belonging to one optimization run, with name, code and optional coordinates, to the
 * OptimizationSite table. It implements ISite, so OptimizationResult can expose it through the
 * same interface that ReferralLinkage uses for Site.
 */
using FluentValidation.Attributes;
using FenleZa.LabEQIP.Data.Entities.Interfaces;
using FenleZa.LabEQIP.Data.Validation;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Entities
{
    [MapTo("OptimizationSite")]
    [Validator(typeof(OptimizationSiteValidator))]
    public abstract class OptimizationSite : EntityBase<OptimizationSite>, ISite
    {
        public abstract string Name { get; set; }
        public abstract string Code { get; set; }
        public abstract double? Latitude { get; set; }
        public abstract double? Longitude { get; set; }
        
        [ManyToOne(LocalKey = "OptimizationRunId", ForeignKey = "Id"), Prefetch]
        public abstract OptimizationRun OptimizationRun { get; set; }

        protected OptimizationSite()
        {
            Name = string.Empty;
            Code = string.Empty;
            // Coordinates start at 0, not null, so IsGeocoded is true for a new site even at 0, 0;
            // it turns false only when either coordinate is null.
            Latitude = 0;
            Longitude = 0;
        }

        public bool IsGeocoded
        {
            get
            {
                return Latitude.HasValue && Longitude.HasValue;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
