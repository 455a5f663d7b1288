/*
 * Picks the cell template for an edit-screen column by its runtime type. Combo-box columns get one
 * of two combo templates, and date-picker and check-box columns get their own. Any other item,
 * including null, gets the text template.
 */
using System.Windows;
using System.Windows.Controls;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels.EditScreen;

namespace FenleZa.LabEQIP.Desktop.ViewModel
{
    public class UpdateColumnTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TextColumnTemplate { get; set; }
        public DataTemplate ComboBoxWithValueColumnTemplate { get; set; }
        public DataTemplate ComboBoxWithItemColumnTemplate { get; set; }
        public DataTemplate DatePickerColumnTemplate { get; set; }
        public DataTemplate CheckBoxColumnTemplate { get; set; }

        /// <summary>
        /// The type checks run in this order, and the first match wins.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var cbColumnValueMember = item as EditScreenComboBoxColumn;
            if (cbColumnValueMember != null)
            {
                // A combo column whose ValuePath is null or empty gets the item template, and one
                // with a ValuePath gets the value template.
                if (string.IsNullOrEmpty(cbColumnValueMember.ValuePath))
                    return ComboBoxWithItemColumnTemplate;

                return ComboBoxWithValueColumnTemplate;
            }

            var datePickerColumn = item as EditScreenDatePickerColumn;
            if (datePickerColumn != null)
            {
                return DatePickerColumnTemplate;
            }
            var checkBoxColumn = item as EditScreenCheckBoxColumn;
            if (checkBoxColumn != null)
            {
                return CheckBoxColumnTemplate;
            }
            return TextColumnTemplate;
        }
    }
}
