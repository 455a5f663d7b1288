// Stand-in for FluentValidation.Attributes (gone from FluentValidation 9), written from this program's callers.
using System;
using System.Reflection;

namespace FluentValidation.Attributes
{
    /// <summary>Names the validator class of the entity class it is put on.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class ValidatorAttribute : Attribute
    {
        public ValidatorAttribute(Type validatorType)
        {
            ValidatorType = validatorType;
        }

        public Type ValidatorType { get; }
    }

    /// <summary>Makes the validator named by a type's Validator attribute; null when it has none.</summary>
    public class AttributedValidatorFactory : ValidatorFactoryBase
    {
        public override IValidator CreateInstance(Type validatorType)
        {
            var validatedType = validatorType.GetGenericArguments()[0];
            var attribute = validatedType.GetCustomAttribute<ValidatorAttribute>(true);
            return attribute == null ? null : (IValidator)Activator.CreateInstance(attribute.ValidatorType);
        }
    }
}
