/*
 * Reads a date either as an OLE Automation number, the form spreadsheets store dates in, or as
 * text the base converter understands, and wraps any failure with a localized date error message.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Converter
{
	#region Using Directives

	using FenleZa.LabEQIP.Common;
	using System;
	using System.ComponentModel;
	using System.Globalization;

	#endregion Using Directives

	public class DateTimeConverter : System.ComponentModel.DateTimeConverter
	{
		#region Methods

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			object result = null;
			try {
				double dvalue;
				// Any text that parses as a double is taken as an OA date. For example, "1.5"
				// means a day and a half after the OA epoch, not a parse error.
				if (value != null && double.TryParse(value.ToString(), out dvalue))
					return DateTime.FromOADate(dvalue);
				result = base.ConvertFrom(context, culture, value);
			} catch (Exception e) {
				throw new Exception(StringResources.Converter_DateTimeError, e);
			}
			return result;
		}

		#endregion Methods
	}
}
