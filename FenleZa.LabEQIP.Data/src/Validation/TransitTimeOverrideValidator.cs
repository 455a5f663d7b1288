/*
 * Requires both sites and a time on a TransitTimeOverride, then runs TimeSpanValidator on the
 * time.
 */
using System;
using FluentValidation;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Validation.CustomValidators;

namespace FenleZa.LabEQIP.Data.Validation
{
	public class TransitTimeOverrideValidator : AbstractValidator<TransitTimeOverride>
	{
		public TransitTimeOverrideValidator() {
			RuleFor(e => e.Site1).NotEmpty().WithMessage(String.Format(StringResources.Validation_Required, "Site1"));
			RuleFor(e => e.Site2).NotEmpty().WithMessage(String.Format(StringResources.Validation_Required, "Site2"));
			RuleFor(e => e.Time).NotEmpty().WithMessage(String.Format(StringResources.Validation_Required, "Time"));
			// Its message is the same resource text that ConvertToTimeSpan throws for an
			// unrecognised token.
			RuleFor(e => e.Time).SetValidator(new TimeSpanValidator()).WithMessage(StringResources.Validation_TimeFormat);
		}
	}
}
