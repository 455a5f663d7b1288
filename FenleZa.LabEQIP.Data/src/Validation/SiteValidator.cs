/*
 * Declares the rules for a Site: name, code, facility type and facility level are required, and
 * the code must not be used by any other site. Latitude and longitude must be within range, and
 * patient counts must not be negative.
 */
using System;
using FluentValidation;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Validation.CustomValidators;

namespace FenleZa.LabEQIP.Data.Validation
{
	public class SiteValidator : AbstractValidator<Site>
	{
		public SiteValidator() {
			RuleFor(e => e.Name).NotEmpty().WithMessage(String.Format(StringResources.Validation_Required, "Name"));
			RuleFor(e => e.Code).NotEmpty().WithMessage(String.Format(StringResources.Validation_Required, "Code"));
			// Uniqueness is its own rule, independent of the NotEmpty rule above. It checks the
			// database unless ItemsSource has been set.
			RuleFor(e => e.Code).SetValidator(new UniquePropertyValidator<Site>()).WithMessage(String.Format(StringResources.Validation_Unique, "Code"));
			RuleFor(e => e.FacilityType).NotEmpty().WithMessage(String.Format(StringResources.Validation_Required, "Facility Type"));
			RuleFor(e => e.FacilityLevel).NotEmpty().WithMessage(String.Format(StringResources.Validation_Required, "Facility Level"));
			// Both bounds are inclusive, so 90 and -90 pass while 90.5 fails; longitude works the
			// same way at ±180.
			RuleFor(e => e.Latitude).InclusiveBetween(-90d, 90d).WithMessage(String.Format(StringResources.Validation_Range, "Latitude", -90, 90));
			RuleFor(e => e.Longitude).InclusiveBetween(-180d, 180d).WithMessage(String.Format(StringResources.Validation_Range, "Longitude", -180, 180));
			// Zero is allowed, and only negative counts fail.
			RuleFor(e => e.PatientsOnTreatment).GreaterThanOrEqualTo(0d).WithMessage(String.Format(StringResources.Validation_GreaterEqualZero, "Patients on Treatment"));
			RuleFor(e => e.PatientsOnPreTreatment).GreaterThanOrEqualTo(0d).WithMessage(String.Format(StringResources.Validation_GreaterEqualZero, "Patients on Pre-Treatment"));
			RuleFor(e => e.PregnantWomen).GreaterThanOrEqualTo(0d).WithMessage(String.Format(StringResources.Validation_GreaterEqualZero, "Pregnant Women"));
		}
	}
}
