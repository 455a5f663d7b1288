/*
 * Parses numbers exactly as the framework double converter does, but rethrows any failure as an
 * exception with a localized number error message and the original as its inner exception.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Converter
{
	#region Using Directives

	using FenleZa.LabEQIP.Common;
	using System;
	using System.ComponentModel;
	using System.Globalization;

	#endregion Using Directives

	public class DoubleConverter : System.ComponentModel.DoubleConverter
	{
		#region Methods

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			object result = null;
			try {
				result = base.ConvertFrom(context, culture, value);
			} catch (Exception e) {
				throw new Exception(StringResources.Converter_NumberError, e);
			}
			return result;
		}
		#endregion Methods
	}
}
