/*
 * Passes values to the screen unchanged. On the way back, empty or whitespace text bound to a
 * Nullable<T> target becomes null, so clearing a cell empties an int? instead of failing
 * conversion.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace FenleZa.LabEQIP.Desktop.View.Controls.FilteringDataGrid
{
    public class EditGridNullableTypesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-nullable targets and non-string values are returned as they are.
            if (Nullable.GetUnderlyingType(targetType) != null && value is string)
            {
                if (string.IsNullOrWhiteSpace((string)value))
                    return null;
            }
            return value;
        }
    }
}
