using FluentValidation;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Validation.CustomValidators;

namespace FenleZa.LabEQIP.Data.Validation {
    /// <summary>
    /// Checks an optimization site before it is saved. Name is required, Code must be unique among
    /// optimization sites, and both coordinates must fall inside valid degree ranges.
    /// </summary>
    public class OptimizationSiteValidator : AbstractValidator<OptimizationSite> {
        public OptimizationSiteValidator() {
            RuleFor(e => e.Name).NotEmpty().WithMessage(string.Format(StringResources.Validation_Required, "Name"));
            RuleFor(e => e.Code).SetValidator(new UniquePropertyValidator<OptimizationSite>()).WithMessage(string.Format(StringResources.Validation_Unique, "Code"));
            RuleFor(e => e.Latitude).InclusiveBetween(-90.0, 90.0).WithMessage(string.Format(StringResources.Validation_Range, "Latitude", -90, 90));
            // Longitude is nullable, so NotEmpty rejects only a missing one; 0 passes.
            RuleFor(e => e.Longitude).NotEmpty().WithMessage(string.Format(StringResources.Validation_Required, "Longitude"));
            RuleFor(e => e.Longitude).InclusiveBetween(-180.0, 180.0).WithMessage(string.Format(StringResources.Validation_Range, "Longitude", -180, 180));
        }
        
        
    }

}
