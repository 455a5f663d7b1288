/*
 * Declares the FluentValidation rules for a country HR requirement. A facility level must be
 * present and must pass a uniqueness check, and every staffing count must be zero or more. All
 * rules are built once in the constructor. Each RuleFor forms its own rule, so validating an
 * instance reports every failing rule together rather than stopping at the first.
 */
using FluentValidation;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Validation.CustomValidators;

namespace FenleZa.LabEQIP.Data.Validation {
    public class CountryHrRequirementValidator : AbstractValidator<CountryHrRequirement> {
        public CountryHrRequirementValidator() {
            RuleFor(e => e.FacilityLevel).NotEmpty().WithMessage(string.Format(StringResources.Validation_Required, "Facility Level"));
            // This is a separate rule from the NotEmpty above, so the uniqueness check still runs
            // when the level is empty, and both errors can then be reported.
            RuleFor(e => e.FacilityLevel).SetValidator(new UniquePropertyValidator<CountryHrRequirement>()).WithMessage(StringResources.Validation_CountryHrRequirementExists);
            // Zero passes and only negative counts fail. The same bound and message pattern
            // repeats for each staff category below, each with its own label in the message.
            RuleFor(e => e.PhlebotomistHealthCareAuxiliary).GreaterThanOrEqualTo(0).WithMessage(string.Format(StringResources.Validation_GreaterEqualZero, "Phlebotomist Health Care Auxiliary"));
            RuleFor(e => e.LabAssistant).GreaterThanOrEqualTo(0).WithMessage(string.Format(StringResources.Validation_GreaterEqualZero, "Lab Assistant"));
            RuleFor(e => e.LabTechnician).GreaterThanOrEqualTo(0).WithMessage(string.Format(StringResources.Validation_GreaterEqualZero, "Lab Technician"));
            RuleFor(e => e.LabScientist).GreaterThanOrEqualTo(0).WithMessage(string.Format(StringResources.Validation_GreaterEqualZero, "Lab Scientist"));
            RuleFor(e => e.LabQA).GreaterThanOrEqualTo(0).WithMessage(string.Format(StringResources.Validation_GreaterEqualZero, "Lab QA"));
            RuleFor(e => e.LabSafety).GreaterThanOrEqualTo(0).WithMessage(string.Format(StringResources.Validation_GreaterEqualZero, "Lab Safety"));
            RuleFor(e => e.LabLogisticsManager).GreaterThanOrEqualTo(0).WithMessage(string.Format(StringResources.Validation_GreaterEqualZero, "Lab Logistics Manager"));
            RuleFor(e => e.Pathologist).GreaterThanOrEqualTo(0).WithMessage(string.Format(StringResources.Validation_GreaterEqualZero, "Pathologist"));
            RuleFor(e => e.Consultant).GreaterThanOrEqualTo(0).WithMessage(string.Format(StringResources.Validation_GreaterEqualZero, "Consultant"));
        }
        
        
    }

}
