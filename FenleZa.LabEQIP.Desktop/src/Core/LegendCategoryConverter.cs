/*
 * A one-way WPF converter that turns a report category value into a brush for a legend. It handles
 * two enums, utilization categories and EQA pass categories, and picks a brush by comparing the
 * value with specific members. Any other input gets a neutral fallback brush.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using FenleZa.LabEQIP.Desktop.Services.Reporting;

namespace FenleZa.LabEQIP.Desktop.Core
{
    public class LegendCategoryConverter : IValueConverter
    {
        /// <summary>
        /// Maps report categories to legend brushes: red for VeryLow or VeryHigh use, yellow for
        /// Low or High, and lime for the rest.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is EquipmentUtilizationReportCategory)
            {
                var category = (EquipmentUtilizationReportCategory)value;
                if (category == EquipmentUtilizationReportCategory.VeryLow ||
                   category == EquipmentUtilizationReportCategory.VeryHigh)
                    return Brushes.Red;

                if (category == EquipmentUtilizationReportCategory.Low ||
                   category == EquipmentUtilizationReportCategory.High)
                    return Brushes.Yellow;

                return Brushes.Lime;
            }

            // Pass categories get their own colors: Passed is light green, Failed is orange-red,
            // and any other pass category is light gray.
            if (value is EQAPerformanceReportPassCategory)
            {
                var category = (EQAPerformanceReportPassCategory) value;
                if(category == EQAPerformanceReportPassCategory.Passed)
                    return Brushes.LightGreen;

                if (category == EQAPerformanceReportPassCategory.Failed)
                    return Brushes.OrangeRed;

                return Brushes.LightGray;
            }

            // Any other value, including null or an unrelated type, falls through to white.
            return Brushes.White;
        }

        /// <summary>
        /// Returning null means the binding can only flow from source to target.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
