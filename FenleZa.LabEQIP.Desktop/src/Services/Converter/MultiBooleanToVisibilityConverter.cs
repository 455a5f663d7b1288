/*
 * A WPF multi-binding converter that makes an element Visible when any bound value is true and
 * Hidden otherwise, so the element keeps its layout space. Values that are not booleans are
 * ignored, and an empty set gives Hidden. Converting back is not supported.
 */
namespace FenleZa.LabEQIP.Desktop.Services.Converter
{
	#region Using Directives

	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;

	#endregion Using Directives

	public class MultiBooleanToVisibilityConverter : IMultiValueConverter
	{
		#region Methods

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			bool result = false;
			foreach (var value in values)
				if (value is bool)
					result = result || (bool) value;
			return result ? Visibility.Visible : Visibility.Hidden;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion Methods
	}
}
