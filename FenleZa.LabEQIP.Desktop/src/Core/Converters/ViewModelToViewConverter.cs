/*
 * One-way value converter that turns a screen view model into its ScreenBase view through
 * IWindowsManager.GetScreen.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GalaSoft.MvvmLight.Ioc;

namespace FenleZa.LabEQIP.Desktop.Core.Converters
{
    public class ViewModelToViewConverter : IValueConverter
    {
	    private readonly IWindowsManager _windowsManager;

		/// <summary>
		/// The IWindowsManager is fetched from the SimpleIoc default container, so it must be
		/// registered before XAML creates this converter.
		/// </summary>
		public ViewModelToViewConverter()
		{
			_windowsManager = SimpleIoc.Default.GetInstance<IWindowsManager>();
		}

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _windowsManager.GetScreen(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back always yields null.
            return null;
        }
    }
}
