using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Input;
using FenleZa.LabEQIP.Desktop.Core;

namespace FenleZa.LabEQIP.Desktop.View.Controls.FilteringDataGrid
{
    /// <summary>
    /// AttachedBehavior class allows single click selection of CheckBox in DataGrid.
    /// CheckBox retains the IsChecked property when clicked or not clicked.
    /// The first click is always regarded as selection of the cell.
    /// IsChecked property is toggled only if the cell was already selected prior to CheckBox click.
    /// </summary>
    public class DataGridSingleClickCheckBoxBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            // The preview event is used so that selection is set before the grid's own mouse
            // handling runs for the click.
            AssociatedObject.PreviewMouseLeftButtonDown += DataGrid_PreviewMouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.PreviewMouseLeftButtonDown -= DataGrid_PreviewMouseLeftButtonDown;
        }

        // Handle the PreviewMouseLeftButtonDown event to handle single click editing for checkbox
        private void DataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //If the source is not a DependencyObject, cannot do much, hence ignore this event.
            var dependencyObject = e.OriginalSource as DependencyObject;
            if (dependencyObject == null) return;

            //If we can't find a DataGridCell up the visual tree, we can't really do much, hence ignore this event.
            var cell = dependencyObject.FindParent<DataGridCell>();
            if (cell == null) return;

            // if (Is readonly or editing, or is not CheckboxColumn, no need to proceed any further.
            if (cell.IsEditing || cell.IsReadOnly) return;
            // Only checkbox columns get this treatment; clicks on other cell types keep the
            // default behaviour.
            if (!(cell.Column is DataGridCheckBoxColumn)) return;

            // If it is not yet focused, focus it now. CheckBox will be editied later by user actions.
            if (!cell.IsFocused) cell.Focus();

            // Find the grid that contains our cell to do some extra setup as we need to.
            var dataGrid = cell.FindParent<DataGrid>();
            if (dataGrid != null)
            {
                // With cell-level selection the cell itself is selected, while with full-row
                // selection the whole row must be selected, or the click would not register as a
                // selection of that unit.
                if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                {
                    // If it is not yet selected, select it now since it retains this selection when CheckBox is checked later.
                    if (!cell.IsSelected) cell.IsSelected = true;
                }
                else
                {
                    // Find the parent row to do similar setup as above.
                    var row = cell.FindParent<DataGridRow>();
                    if (row != null && !row.IsSelected)
                    {
                        row.IsSelected = true;
                    }
                }
            }
        }
    }
}
