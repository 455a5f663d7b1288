/*
 * Requires a date, test type and site on an EQA result. NotEmpty rejects null and the type's
 * default value, so an unset field fails.
 */
using System;
using FluentValidation;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Common;

namespace FenleZa.LabEQIP.Data.Validation {
    public class EqaResultValidator : AbstractValidator<EqaResult> {
        public EqaResultValidator() 
        {
            RuleFor(e => e.Date).NotEmpty().WithMessage(string.Format(StringResources.Validation_Required, "Date"));
            RuleFor(e => e.TestType).NotEmpty().WithMessage(string.Format(StringResources.Validation_Required, "Test Type"));
            RuleFor(e => e.Site).NotEmpty().WithMessage(string.Format(StringResources.Validation_Required, "Site"));

        }
        
        
    }

}
