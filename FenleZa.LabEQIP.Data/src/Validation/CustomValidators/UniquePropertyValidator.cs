/*
 * Fails when another entity of the same type already holds the property's value. It looks in the
 * database, or in ItemsSource when that is set. The default message is empty, so every rule using
 * it supplies its own through WithMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation.Validators;
using FenleZa.LabEQIP.Data.Entities;
using Vici.CoolStorage;

namespace FenleZa.LabEQIP.Data.Validation.CustomValidators
{
    public class UniquePropertyValidator<TEntity> : PropertyValidator where TEntity : EntityBase<TEntity>
    {
        public IEnumerable<TEntity> ItemsSource { get; set; }
        public UniquePropertyValidator()
			: base(String.Empty)
		{
		}

        protected override bool IsValid(PropertyValidatorContext context)
        {
            var entity = (TEntity) context.InstanceToValidate;
            TEntity item = default(TEntity);
            if (ItemsSource == null)
            {
                // The property name goes straight into the query text as both column and parameter
                // name. Id <> @Id keeps an entity from clashing with its own saved row.
                item = CSObject<TEntity>.ReadFirst(string.Format("Id <> @Id and {0} = @{0}", context.PropertyName), "@Id", entity.Id, "@" + context.PropertyName, context.PropertyValue);
            }
            else
            {
                var propertyInfo = typeof(TEntity).GetProperty(context.PropertyName);
                // In-memory mode matches by value only, without the Id filter.
                item = ItemsSource.Where(other => propertyInfo.GetValue(other, null).Equals(context.PropertyValue)).DefaultIfEmpty(default(TEntity)).FirstOrDefault();
            }
            return item == null;
		}
	}
}
