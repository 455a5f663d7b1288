/*
 * Shows a bound date as short-date text and edits it with a DatePicker. Both cells share the same
 * Binding instance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FenleZa.LabEQIP.Desktop.View.Controls.FilteringDataGrid
{
    public class DataGridDatePickerColumn : DataGridTemplateColumn
    {
        private Binding _binding;

        public Binding Binding
        {
            get
            {
                return _binding;
            }
            set
            {
                _binding = value;
                // Assigning mutates the Binding passed in, so the caller's object gains the
                // short-date format "{0:d}" in the current culture.
                _binding.StringFormat = "{0:d}";
            }
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            var text = new TextBlock();
            // StringFormat takes effect here because Text is a string. DatePicker.SelectedDate is
            // a nullable DateTime, so the editing cell ignores the format.
            text.SetBinding(TextBlock.TextProperty, _binding);
            text.Margin = new Thickness(2, 0, 2, 0);
            return text;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            var datePicker = new DatePicker();
            datePicker.SetBinding(DatePicker.SelectedDateProperty, _binding);
            return datePicker;
        }
    }
}
