/*
 * Extends the framework boolean converter so that the words yes and no, in any letter case, read
 * as true and false, and booleans are written as Yes and No. Any other text goes to the base
 * parser. Any failure is rethrown wrapped with a localized boolean error message.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Converter
{
	#region Using Directives

	using FenleZa.LabEQIP.Common;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;

	#endregion Using Directives

	public class BooleanConverter : System.ComponentModel.BooleanConverter
	{
		#region Fields

		private static readonly Dictionary<string, bool> YesNo = new Dictionary<string, bool> {
				{ "yes", true }, { "no", false }
		};

		#endregion Fields

		#region Methods

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			object result = null;
			try {
				if (value != null) {
					// Lower-casing makes "YES" and "No" match the lower-case keys. Text such as
					// "true" misses the dictionary and is parsed by the base converter.
					string input = value.ToString().ToLower();
					if (YesNo.ContainsKey(input))
						return YesNo[input];
				}
				result = base.ConvertFrom(context, culture, value);
			} catch (Exception e) {
				throw new Exception(StringResources.Converter_BooleanError, e);
			}
			return result;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value,
			Type destinationType)
		{
			if (typeof (String) == destinationType)
			{
				// These are the same words ConvertFrom accepts, so a written value reads back as
				// the same boolean.
				return (bool) value ? "Yes" : "No";
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		#endregion Methods
	}
}
