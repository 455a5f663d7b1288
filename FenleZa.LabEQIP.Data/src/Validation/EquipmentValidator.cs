/*
 * Validates equipment: name and test type are each required and each goes through a uniqueness
 * check, and the daily max throughput may not be negative.
 */
using System;
using FluentValidation;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Common;

namespace FenleZa.LabEQIP.Data.Validation {
    public class EquipmentValidator : AbstractValidator<Equipment> {
        public EquipmentValidator() {
            RuleFor(e => e.Name).NotEmpty().WithMessage(string.Format(StringResources.Validation_Required,"Name"));
            // Name and TestType each get their own UniqueEquipmentValidator instance with the same
            // message, so if both fail, the text appears twice, once per property.
            RuleFor(e => e.Name).SetValidator(new Validation.CustomValidators.UniqueEquipmentValidator()).WithMessage(string.Format(StringResources.Validation_Unique, "Name and Test Type"));
            RuleFor(e => e.TestType).SetValidator(new Validation.CustomValidators.UniqueEquipmentValidator()).WithMessage(string.Format(StringResources.Validation_Unique, "Name and Test Type"));
            RuleFor(e => e.TestType).NotEmpty().WithMessage(string.Format(StringResources.Validation_Required, "Test Type"));
            RuleFor(e => e.MaxThroughput).GreaterThanOrEqualTo(0).WithMessage(string.Format(StringResources.Validation_GreaterEqualZero, "Daily max throughput"));
        }
    }

}
