/*
 * Builds the status bar row text from three bound values: the selected items as an object array,
 * the selected index and the total row count. Only selected items that are ViewModelBase instances
 * are counted.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using GalaSoft.MvvmLight;

namespace FenleZa.LabEQIP.Desktop.View.Controls.FilteringDataGrid
{
    public class StatusBarRowsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The casts expect an object array followed by two ints, and any other value types
            // throw.
            var selected = (object[])values[0];

            var selectedTyped = selected.OfType<ViewModelBase>();
            var index = (int) values[1];
            var rows = (int) values[2];

            // With 10 rows, three selected view models give "3 rows of 10". One selection at index
            // 4 gives "Row 5 of 10". No selection, index -1, gives "10 rows".
            if (selectedTyped.Count() > 1) //more then one item selected
                return string.Format("{0} rows of {1}", selectedTyped.Count(), rows);
            else if (index > -1)
                return string.Format("Row {0} of {1}", index + 1, rows);
            else //no items selected
                return string.Format("{0} rows", rows);
        }

        /// <summary>
        /// Conversion is one-way, and the empty array writes nothing back.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
                                     CultureInfo culture)
        {
            return new object[0];
        }
    }
}
