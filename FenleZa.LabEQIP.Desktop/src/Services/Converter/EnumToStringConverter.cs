/*
 * A WPF binding converter that shows a value by its ToString text, which for an enum is the member
 * name. ConvertBack returns the value unchanged.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Converter
{
	#region Using Directives

	using System;
	using System.Globalization;
	using System.Windows.Data;

	#endregion Using Directives

	public class EnumToStringConverter : IValueConverter
	{
		#region Methods

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value.ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}

		#endregion Methods
	}
}
