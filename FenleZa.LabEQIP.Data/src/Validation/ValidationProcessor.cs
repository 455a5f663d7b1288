/*
 * Runs the FluentValidation validator named by TEntity's Validator attribute. Each processor
 * builds that validator on first use and caches it. A processor built with an item collection
 * hands it to every uniqueness rule, so duplicates are checked against that batch instead of the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using FluentValidation.Attributes;
using FenleZa.LabEQIP.Data.Entities;
using FenleZa.LabEQIP.Data.Validation.CustomValidators;

namespace FenleZa.LabEQIP.Data.Validation
{
	public class ValidationProcessor<TEntity> where TEntity : EntityBase<TEntity>
	{
		private IValidator<TEntity> _validator;
		private readonly AttributedValidatorFactory _validatorsFactory;

		public ValidationProcessor() {
			_validatorsFactory = new AttributedValidatorFactory();
		}

		public ValidationProcessor(IEnumerable<TEntity> itemsSource) : this() {
			// Reading Validator here creates and caches the validator, and the cast expects it to
			// derive from AbstractValidator.
			foreach (var rule in (AbstractValidator<TEntity>)Validator) {
				foreach (var propertyValidator in rule.Validators) {
					var uniquePropertyValidator = propertyValidator as UniquePropertyValidator<TEntity>;

					if (uniquePropertyValidator != null)
						uniquePropertyValidator.ItemsSource = itemsSource;
				}
			}
		}

		private IValidator<TEntity> Validator {
			get { return _validator ?? (_validator = _validatorsFactory.GetValidator<TEntity>()); }
		}

		public bool IsValid(TEntity entity) {
			return Validator.Validate(entity).IsValid;
		}

		public string GetErrorsMessage(TEntity entity, string propertyName = null) {
			if (Validator == null)
				return null;

			// With a property name, only that property's rules run. The result is null when valid,
			// otherwise every message on its own line.
			var result = propertyName == null ? Validator.Validate(entity) : Validator.Validate(entity, propertyName);
			return result.IsValid ? null : string.Join(Environment.NewLine, result.Errors.Select(e => e.ErrorMessage));
		}
	}
}
