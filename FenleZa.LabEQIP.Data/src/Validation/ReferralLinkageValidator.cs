/*
 * Requires a ReferralLinkage to have Site, TestType and TestSite set. Each failure fills the
 * shared required-field text with that field's display name.
 */
using System;
using FluentValidation;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Data.Validation
{
    public class ReferralLinkageValidator : AbstractValidator<ReferralLinkage>
    {
        public ReferralLinkageValidator() {
            RuleFor(e => e.Site).NotEmpty().WithMessage(String.Format(StringResources.Validation_Required, "Site"));
            RuleFor(e => e.TestType).NotEmpty().WithMessage(String.Format(StringResources.Validation_Required, "Test Type"));
            RuleFor(e => e.TestSite).NotEmpty().WithMessage(String.Format(StringResources.Validation_Required, "TestSite"));
        }
    }
}
