using FluentValidation.Validators;
using FenleZa.LabEQIP.Data.Entities;

namespace FenleZa.LabEQIP.Data.Validation.CustomValidators
{
    /// <summary>
    /// Checks stored equipment only, never an in-memory list.
    /// </summary>
    public class UniqueEquipmentValidator : PropertyValidator
    {
        public UniqueEquipmentValidator()
            : base(string.Empty) {
        }

        protected override bool IsValid(PropertyValidatorContext context) {
            var equipment = (Equipment)context.InstanceToValidate;
            Equipment item = null;
            // Another equipment with the same name and test type makes the value invalid; the
            // record's own Id is excluded.
            item = Equipment.ReadFirst("Id <> @Id and Name = @Name and TestType = @TestType", "@Id", equipment.Id, "@Name", equipment.Name, "@TestType", equipment.TestType);
            return item == null;
        }
    }
}
