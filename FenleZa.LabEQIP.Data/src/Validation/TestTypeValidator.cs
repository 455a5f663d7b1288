/*
 * Checks that a TestType has a name, that no other test type uses the same name, and that its
 * passing threshold is zero or more.
 */
using System;
using FluentValidation;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Validation.CustomValidators;

namespace FenleZa.LabEQIP.Data.Validation
{
	public class TestTypeValidator : AbstractValidator<TestType>
	{
		public TestTypeValidator() {
			RuleFor(e => e.Name).NotEmpty().WithMessage(String.Format(StringResources.Validation_Required, "Name"));
			// The name must match exactly to count as a duplicate, and the check runs against
			// other stored rows, or against ItemsSource when set.
			RuleFor(e => e.Name).SetValidator(new UniquePropertyValidator<TestType>()).WithMessage(String.Format(StringResources.Validation_Unique, "Name"));
			RuleFor(e => e.PassingThreshold).GreaterThanOrEqualTo(0d).WithMessage(String.Format(StringResources.Validation_GreaterEqualZero, "Passing Threshold"));
		}
	}
}
