/*
 * Requires a site model and a test type on an optimization result. The site error uses the label
 * "Site", not the property name.
 */
using System;
using FluentValidation;
using FenleZa.LabEQIP.Data;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Common;

namespace FenleZa.LabEQIP.Data.Validation {
    public class OptimizationResultValidator : AbstractValidator<OptimizationResult> {
        public OptimizationResultValidator() {
            RuleFor(e => e.SiteModel).NotEmpty().WithMessage(string.Format(StringResources.Validation_Required, "Site"));
            RuleFor(e => e.TestType).NotEmpty().WithMessage(string.Format(StringResources.Validation_Required, "Test Type"));
        }
    }

}
