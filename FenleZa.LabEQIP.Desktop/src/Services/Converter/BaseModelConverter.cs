/*
 * Lets a name string stand for an entity of type T wherever TypeDescriptor conversion is used,
 * such as the import and export converters looked up by property type. Register attaches the
 * converter to T at runtime, so it must run before TypeDescriptor.GetConverter is asked for T.
 * ConvertFrom then loads the first stored row whose Name equals the text.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Converter
{
	#region Using Directives

	using FenleZa.LabEQIP.Common;
	using FenleZa.LabEQIP.Data.Entities;
	using System;
	using System.ComponentModel;
	using System.Globalization;
	using Vici.CoolStorage;

	#endregion Using Directives

	public class BaseModelConverter<T> : ExpandableObjectConverter where T : EntityBase<T>
	{
		#region Methods

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof (string)) {
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof (string)) {
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Null or empty text converts to null, so an empty cell gives no reference instead of
			// an error.
			if (value == null || string.IsNullOrEmpty(value.ToString())) return null;
			if (value is string) {
				var modelValue = CSObject<T>.ReadFirst("Name = @Name", "@Name", value);
				if (modelValue != null) return modelValue;
				// An unknown name throws with the type name and the text. The importer records
				// that message against the cell.
				throw new InvalidCastException(string.Format(StringResources.Converter_ModelNotExistsError, typeof(T).Name, value));
			}

			return base.ConvertFrom(context, culture, value);
		}

		public static void Register()
		{
			Register<BaseModelConverter<T>>();
		}

		/// <summary>
		/// TC lets a subclass register itself in place of the base converter. The attribute is
		/// added to T's type description, not to T's class definition.
		/// </summary>
		public static void Register<TC>() where TC : BaseModelConverter<T>
		{
			var converterAttribute = new TypeConverterAttribute(typeof(TC));
			TypeDescriptor.AddAttributes(typeof (T), converterAttribute);
		}
		#endregion Methods
	}
}
