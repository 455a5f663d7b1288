/*
 * Ignores its input and always returns Visibility.Visible; ConvertBack always returns null, so any
 * two-way binding writes null back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace FenleZa.LabEQIP.Desktop.View.Controls.FilteringDataGrid
{
    public class DataGridHeadersVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
