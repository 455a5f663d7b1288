using System.Linq;
using FluentValidation.Validators;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Data.Validation.CustomValidators
{
    /// <summary>
    /// Checks stored equipment, or, once an import points ItemsSource at the file's rows as for the
    /// other unique rules, those rows.
    /// </summary>
    public class UniqueEquipmentValidator : UniquePropertyValidator<Equipment>
    {
        protected override bool IsValid(PropertyValidatorContext context) {
            var equipment = (Equipment)context.InstanceToValidate;
            if (ItemsSource != null)
                return !ItemsSource.Any(e => e.Name == equipment.Name && Equals(e.TestType, equipment.TestType));
            // Another equipment with the same name and test type makes the value invalid; the
            // record's own Id is excluded.
            return Equipment.ReadFirst("Id <> @Id and Name = @Name and TestType = @TestType", "@Id", equipment.Id, "@Name", equipment.Name, "@TestType", equipment.TestType) == null;
        }
    }
}
