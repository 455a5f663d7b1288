/*
 * Builds the rules for a test site's information once, in the constructor, using separate rules so
 * every failure is reported.
 */
using System;
using FluentValidation;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Common;

namespace FenleZa.LabEQIP.Data.Validation {
    /// <summary>
    /// Requires site, test type and primary equipment; testing days per month must be 0-31.
    /// </summary>
    public class TestSitesInfoValidator : AbstractValidator<TestSitesInfo> {
        public TestSitesInfoValidator() {
            RuleFor(e => e.Site).NotEmpty().WithMessage(string.Format(StringResources.Validation_Required, "Site"));
            RuleFor(e => e.TestType).NotEmpty().WithMessage(string.Format(StringResources.Validation_Required, "Test Type"));
            RuleFor(e => e.PrimaryEquip).NotEmpty().WithMessage(string.Format(StringResources.Validation_Required, "Primary Equipment"));
            // Both ends are inclusive: 0 and 31 pass, while -1 or 32 fail. The label and both
            // bounds are passed to the range resource as format arguments, so the message matches
            // the limits that are checked.
            RuleFor(e => e.MonthUsage).InclusiveBetween(0, 31).WithMessage(string.Format(StringResources.Validation_Range,"Testing Days/Month", 0, 31));
        }
        
        
    }

}
