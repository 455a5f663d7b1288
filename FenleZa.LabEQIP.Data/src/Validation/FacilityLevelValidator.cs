/*
 * Requires a facility level name and runs it through the generic UniquePropertyValidator. These
 * are separate rules, so an empty name can report both errors.
 */
using FluentValidation;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Validation.CustomValidators;

namespace FenleZa.LabEQIP.Data.Validation {
    public class FacilityLevelValidator : AbstractValidator<FacilityLevel> {
        public FacilityLevelValidator() {
            RuleFor(e => e.Name).NotEmpty().WithMessage(string.Format(StringResources.Validation_Required, "Name"));
            RuleFor(e => e.Name).SetValidator(new UniquePropertyValidator<FacilityLevel>()).WithMessage(string.Format(StringResources.Validation_Unique, "Name"));
        }
        
        
    }

}
