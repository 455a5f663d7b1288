/*
 * Accepts a string property value only if TimeSpanConverter.ConvertToTimeSpan parses it without
 * throwing; the parsed value itself is discarded.
 */
using System;
using FluentValidation.Validators;
using FenleZa.LabEQIP.Data.Validation.Converters;

namespace FenleZa.LabEQIP.Data.Validation.CustomValidators
{
	public class TimeSpanValidator : PropertyValidator
	{
		/// <summary>
		/// The base message is empty, so a rule using this validator needs WithMessage to give
		/// readable error text.
		/// </summary>
		public TimeSpanValidator()
			: base(String.Empty) {
		}

		protected override bool IsValid(PropertyValidatorContext context) {
			// Any exception from parsing counts as invalid.
			var value = (String)context.PropertyValue;
			try {
				TimeSpanConverter.ConvertToTimeSpan(value);
				return true;
			}
			catch (Exception) {
				return false;
			}
		}
	}
}
