/*
 * A DataGrid whose template has a PART_Filters ItemsControl holding a text box per column, with
 * typed filter text kept in FiltersDictionary keyed by column binding path. On the first Loaded,
 * each column's box is tagged with that path through the ColumnBindingPath attached property, and
 * its TextChanged writes the text into the dictionary. When the collection raises
 * FilterCollectionLoaded, the boxes are refilled from it with their handlers detached, so
 * refilling does not write back. The Delete command is routed to DeleteRowsCommand.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.ViewModel;

namespace FenleZa.LabEQIP.Desktop.View.Controls.FilteringDataGrid
{
    public class FilteringDataGrid : DataGrid
    {
        /// <summary>
        /// Assigned during the first Loaded; OnFilterCollectionLoaded reads it.
        /// </summary>
        private ItemsControl _filtersItemsControl;

        public FilteringDataGrid()
        {
            Loaded += FilteringDataGrid_OnLoaded;
        }

        static FilteringDataGrid()
        {
            // Points the default style key at this type, so a theme style for FilteringDataGrid,
            // which supplies PART_Filters, is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FilteringDataGrid), new FrameworkPropertyMetadata(typeof(FilteringDataGrid)));
        }

        public static readonly DependencyProperty FiltersDictionaryProperty =
            DependencyProperty.Register("FiltersDictionary", typeof(FiltersCollection), typeof(FilteringDataGrid),
                new FrameworkPropertyMetadata());

        public FiltersCollection FiltersDictionary
        {
            get
            {
                return (FiltersCollection)GetValue(FiltersDictionaryProperty);
            }
            set
            {
                SetValue(FiltersDictionaryProperty, value);
            }
        }

        public static readonly DependencyProperty IsInEditModeProperty =
            DependencyProperty.Register("IsInEditMode", typeof(bool), typeof(FilteringDataGrid),
                new PropertyMetadata(false));

        public bool IsInEditMode
        {
            get
            {
                return (bool)GetValue(IsInEditModeProperty);
            }
            set
            {
                SetValue(IsInEditModeProperty, value);
            }
        }

        public static readonly DependencyProperty DeleteRowsCommandProperty =
            DependencyProperty.Register("DeleteRowsCommand", typeof(ICommand), typeof(FilteringDataGrid), new PropertyMetadata(null));

        public ICommand DeleteRowsCommand
        {
            get
            {
                return (ICommand)GetValue(DeleteRowsCommandProperty);
            }
            set
            {
                SetValue(DeleteRowsCommandProperty, value);
            }
        }

        /// <summary>
        /// Handled is set and base is not called, so the grid's own row removal never runs. The
        /// command gets a null parameter and runs only if CanExecute(null) allows it.
        /// </summary>
        protected override void OnExecutedDelete(ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            if (DeleteRowsCommand != null && DeleteRowsCommand.CanExecute(null))
                DeleteRowsCommand.Execute(null);            
        }

        private void FilteringDataGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Must call once and not call when showing another screen with filter.
            Loaded -= FilteringDataGrid_OnLoaded;

            if (FiltersDictionary != null)
            {
                FiltersDictionary.FilterCollectionLoaded += OnFilterCollectionLoaded;
            }

            // Searched by name in the applied template.
            _filtersItemsControl = this.FindChild<ItemsControl>("PART_Filters");

            foreach (DataGridColumn column in Columns)
            {
                var c = _filtersItemsControl.ItemContainerGenerator.ContainerFromItem(column);
                // Columns with no generated filter container get no handler and no path.
                if (c == null) continue;

                var filtersBox = c.FindChild<TextBox>(string.Empty);
                filtersBox.TextChanged += FilterTextBox_TextChanged;
                // Tagging the box with its column's path lets the shared TextChanged handler know
                // which dictionary key to write.
                filtersBox.SetValue(DataGridAttachedProperties.ColumnBindingPathProperty, UIHelper.GetBindingPath(column));
            }
        }

        private void OnFilterCollectionLoaded()
        {
            foreach (DataGridColumn item in _filtersItemsControl.Items)
            {
                var c = _filtersItemsControl.ItemContainerGenerator.ContainerFromItem(item);
                // A column without a generated container is skipped, as on load.
                if (c == null) continue;

                var filterTextBox = c.FindChild<TextBox>(string.Empty);
                filterTextBox.TextChanged -= FilterTextBox_TextChanged;
                // The handler is detached around this assignment so that loading text from the
                // dictionary does not write the same value back into it.
                filterTextBox.Text = FiltersDictionary[filterTextBox.GetValue(DataGridAttachedProperties.ColumnBindingPathProperty).ToString()];
                filterTextBox.TextChanged += FilterTextBox_TextChanged;
            }
        }

        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = (TextBox)sender;
            var bindingPath = tb.GetValue(DataGridAttachedProperties.ColumnBindingPathProperty) as string;
            // Text boxes without a stored path are ignored.
            if (bindingPath == null) return;

            // Each keystroke stores the box's full current text under that column's path.
            FiltersDictionary[bindingPath] = tb.Text;
        }
    }
}
