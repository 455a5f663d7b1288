/*
 * Lets a DataGrid be built and sorted from an EditScreenConfig through attached properties.
 * Setting ColumnsConfig first sets DefaultSortColumn from the config, then appends one generated
 * grid column per configured column. The column kind (combo box, date picker, check box or text)
 * is chosen by the config column's runtime type. Setting DefaultSortColumn only hooks the grid's
 * Loaded event, so the sort is applied after the generated columns exist. ColumnBindingPath has no
 * callback and only stores a string; FilteringDataGrid uses it to tag each filter box with its
 * column's path.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels.EditScreen;
using System.ComponentModel;

namespace FenleZa.LabEQIP.Desktop.View.Controls.FilteringDataGrid
{
    public static class DataGridAttachedProperties
    {
        #region DefaultSort

        /// <summary>
        /// Holds a SortMemberPath, not a header. Null is the default, and null or empty means no
        /// default sort.
        /// </summary>
        public static readonly DependencyProperty DefaultSortColumnProperty =
            DependencyProperty.RegisterAttached("DefaultSortColumn", typeof(string), typeof(DataGridAttachedProperties),
                new PropertyMetadata(null, DefaultSortColumn_Changed));

        public static void SetDefaultSortColumn(DependencyObject element, string value)
        {
            element.SetValue(DefaultSortColumnProperty, value);
        }

        public static string GetDefaultSortColumn(DependencyObject element)
        {
            return (string)element.GetValue(DefaultSortColumnProperty);
        }

        private static void DefaultSortColumn_Changed(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = obj as DataGrid;
            // Only DataGrid owners take part. On any other element the value is stored but nothing
            // happens.
            if (dataGrid == null) return;

            // The sort is applied on Loaded, because the columns are not all present when the
            // property is first set. One handler at most, however often the property changes.
            dataGrid.Loaded -= Grid_Loaded;
            dataGrid.Loaded += Grid_Loaded;
        }

        /// <summary>
        /// The sort is applied only on a Loaded event raised after the property was set. A grid
        /// that is already loaded waits for its next Loaded.
        /// </summary>
        private static void Grid_Loaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var dataGrid = (DataGrid)sender;
            // Unhooking here means a grid that is unloaded and loaded again does not append a
            // second identical SortDescription.
            dataGrid.Loaded -= Grid_Loaded;

            var columnName = GetDefaultSortColumn(dataGrid);
            if (string.IsNullOrEmpty(columnName)) return;

            // The first column whose SortMemberPath equals the name is used. With no match,
            // neither the arrow nor the sort is applied.
            var column = dataGrid.Columns.FirstOrDefault(c => c.SortMemberPath == columnName);
            if (column == null) return;

            // SortDirection only draws the header arrow; the SortDescription added below does the
            // actual ordering, so both are needed for the grid to look and be sorted.
            column.SortDirection = ListSortDirection.Ascending;

            // The description is appended, so any SortDescriptions already present keep priority
            // over it.
            dataGrid.Items.SortDescriptions.Add(new SortDescription(columnName, ListSortDirection.Ascending));
        }

        #endregion

        #region BindingPath

        /// <summary>
        /// Plain storage with no change callback; it is read back by whoever set it.
        /// </summary>
        public static readonly DependencyProperty ColumnBindingPathProperty =
            DependencyProperty.RegisterAttached("ColumnBindingPath", typeof(string), typeof(DataGridAttachedProperties), new PropertyMetadata(null));

        public static void SetColumnBindingPath(DependencyObject element, string value)
        {
            element.SetValue(ColumnBindingPathProperty, value);
        }

        public static string GetColumnBindingPath(DependencyObject element)
        {
            return (string)element.GetValue(ColumnBindingPathProperty);
        }

        #endregion

        #region ColumnsConfigProperty

        public static readonly DependencyProperty ColumnsConfigProperty =
            DependencyProperty.RegisterAttached("ColumnsConfig", typeof(EditScreenConfig), typeof(DataGridAttachedProperties), new PropertyMetadata(null, ColumnsConfig_PropertyChangedCallback));

        public static void SetColumnsConfig(DependencyObject element, EditScreenConfig value)
        {
            element.SetValue(ColumnsConfigProperty, value);
        }

        public static EditScreenConfig GetColumnsConfig(DependencyObject element)
        {
            return (EditScreenConfig)element.GetValue(ColumnsConfigProperty);
        }

        /// <summary>
        /// Generated columns are appended to those the grid already holds; nothing is removed, so
        /// each new config adds another set.
        /// </summary>
        private static void ColumnsConfig_PropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var dataGrid = obj as DataGrid;
            var newConfig = args.NewValue as EditScreenConfig;
            // Clearing the property to null does nothing; columns from the previous config stay.
            if (newConfig == null) return;

            // Set before the columns are added; Grid_Loaded later looks the column up by this
            // SortMemberPath.
            SetDefaultSortColumn(obj, newConfig.DefaultSortColumn);

            foreach (var column in newConfig.Columns)
            {
                // Each column gets its own Binding. ValidatesOnDataErrors and
                // NotifyOnValidationError surface IDataErrorInfo errors on the cell, and the
                // converter turns blank text into null for nullable targets.
                var bindingToUse = new Binding
                {
                    Path = new PropertyPath(column.BindingProperty.Name),
                    ValidatesOnDataErrors = true,
                    NotifyOnValidationError = true,
                    Converter = new EditGridNullableTypesConverter()
                };

                if (column is EditScreenComboBoxColumn)
                {
                    var comboBoxColumn = (EditScreenComboBoxColumn)column;
                    var dataGridComboBoxColumn = new DataGridComboBoxColumn
                    {
                        Header = comboBoxColumn.Header,
                        IsReadOnly = column.IsReadOnly,
                        SortMemberPath = column.SortMemberPath
                    };
                    // With no ValuePath, the bound property receives the chosen item itself. With
                    // ValuePath "Id", choosing an item whose Id is 5 writes 5.
                    if (string.IsNullOrEmpty(comboBoxColumn.ValuePath))
                        dataGridComboBoxColumn.SelectedItemBinding = bindingToUse;
                    else
                    {
                        dataGridComboBoxColumn.SelectedValueBinding = bindingToUse;
                        dataGridComboBoxColumn.SelectedValuePath = comboBoxColumn.ValuePath;
                    }

                    // One style serves both display and editing. Its ItemsSource setter gives
                    // every generated ComboBox the column's list.
                    var style = new Style(typeof(ComboBox));
                    // Padding distance between the left text and the arrow button.
                    style.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(4, 1, 4, 1)));
                    style.Setters.Add(new Setter(ItemsControl.ItemsSourceProperty, comboBoxColumn.ItemsSource));

                    dataGridComboBoxColumn.ElementStyle = style;
                    dataGridComboBoxColumn.EditingElementStyle = style;

                    dataGrid.Columns.Add(dataGridComboBoxColumn);
                }
                else if (column is EditScreenDatePickerColumn)
                {
                    var dateColumn = (EditScreenDatePickerColumn)column;
                    // Date and check box columns sort on the binding path, while combo box and
                    // text columns use the config's SortMemberPath.
                    var dataGridDatePickerColumn = new DataGridDatePickerColumn
                                                       {
                                                           Header = dateColumn.Header,
                                                           Binding = bindingToUse,
                                                           SortMemberPath = bindingToUse.Path.Path,
                                                           IsReadOnly = column.IsReadOnly,
                                                       };

                    dataGrid.Columns.Add(dataGridDatePickerColumn);
                }
                else if (column is EditScreenCheckBoxColumn)
                {
                    var checkBoxColumn = (EditScreenCheckBoxColumn)column;
                    var dataGridCheckBoxColumn = new DataGridCheckBoxColumn
                    {
                        Header = checkBoxColumn.Header,
                        Binding = bindingToUse,
                        SortMemberPath = bindingToUse.Path.Path,
                        IsReadOnly = column.IsReadOnly,
                    };

                    dataGrid.Columns.Add(dataGridCheckBoxColumn);
                }
                else
                {
                    // Any column type not matched above becomes a text column.
                    var dataGridTextColumn = new DataGridTextColumn
                                                 {
                                                     Header = column.Header,
                                                     Binding = bindingToUse,
                                                     SortMemberPath = column.SortMemberPath,
                                                     IsReadOnly = column.IsReadOnly,
                                                 };

                    dataGrid.Columns.Add(dataGridTextColumn);
                }
            }
        }

        #endregion
    }
}
