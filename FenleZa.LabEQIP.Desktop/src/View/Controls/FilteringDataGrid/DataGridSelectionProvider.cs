/*
 * Mirrors the attached grid's cell selection into three bindable properties, recomputed on every
 * SelectedCellsChanged. They hold the binding path of the first selected cell's column, the row
 * index of that cell, and the distinct row items behind all selected cells. Values are written
 * with SetCurrentValue, so a binding set on these properties is not replaced.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using FenleZa.LabEQIP.Desktop.Core;

namespace FenleZa.LabEQIP.Desktop.View.Controls.FilteringDataGrid
{
    public class DataGridSelectionProvider : Behavior<DataGrid>
    {
        /// <summary>
        /// -1 stands for no usable row: nothing is selected, the placeholder row is selected, or no
        /// row container exists.
        /// </summary>
        private const int FirstSelectedRowIndex_Default = -1;

        public static readonly DependencyProperty FirstSelectedColumnProperty =
            DependencyProperty.Register("FirstSelectedColumn", typeof(string), typeof(DataGridSelectionProvider),
                new PropertyMetadata(null));

        public string FirstSelectedColumn
        {
            get
            {
                return (string)GetValue(FirstSelectedColumnProperty);
            }
            set
            {
                SetValue(FirstSelectedColumnProperty, value);
            }
        }

        public static readonly DependencyProperty FirstSelectedRowIndexProperty =
            DependencyProperty.Register("FirstSelectedRowIndex", typeof(int), typeof(DataGridSelectionProvider),
                new PropertyMetadata(FirstSelectedRowIndex_Default));

        public int FirstSelectedRowIndex
        {
            get
            {
                return (int)GetValue(FirstSelectedRowIndexProperty);
            }
            set
            {
                SetValue(FirstSelectedRowIndexProperty, value);
            }
        }

        /// <summary>
        /// The default is an empty array shared by every instance, so a fresh behavior reports no
        /// selected rows.
        /// </summary>
        public static readonly DependencyProperty SelectedRowsProperty =
            DependencyProperty.Register("SelectedRows", typeof(object[]), typeof(DataGridSelectionProvider),
                new PropertyMetadata(new object[0]));

        public object[] SelectedRows
        {
            get
            {
                return (object[])GetValue(SelectedRowsProperty);
            }
            set
            {
                SetValue(SelectedRowsProperty, value);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectedCellsChanged += DataGrid_SelectedCellsChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.SelectedCellsChanged -= DataGrid_SelectedCellsChanged;
        }

        private void DataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Note that we're using the first SelectedCell here, which can cause issues if we're extending the currently-selected cells.
            var firstCell = AssociatedObject.SelectedCells.FirstOrDefault();
            // With an empty selection, FirstOrDefault yields a default DataGridCellInfo whose
            // Column and Item are null, giving a null column path here and -1 below.
            SetCurrentValue(FirstSelectedColumnProperty, firstCell.Column == null ? null : UIHelper.GetBindingPath(firstCell.Column));

            // The add-new placeholder row is treated like no selection, so it never yields an
            // index.
            if (firstCell.Item == null || firstCell.Item == System.Windows.Data.CollectionView.NewItemPlaceholder)
            {
                // Item is null if cell is in the padding row.
                SetCurrentValue(FirstSelectedRowIndexProperty, FirstSelectedRowIndex_Default);
            }
            else
            {
                // ContainerFromItem returns null for a row with no generated container, such as
                // one virtualized out of view, and the index then falls back to -1.
                var container = AssociatedObject.ItemContainerGenerator.ContainerFromItem(firstCell.Item);
                var rowIndex = (container == null
                    ? FirstSelectedRowIndex_Default
                    : AssociatedObject.ItemContainerGenerator.IndexFromContainer(container));

                SetCurrentValue(FirstSelectedRowIndexProperty, rowIndex);
            }

            // The placeholder is dropped and Distinct collapses several cells of one row. Cells
            // (A, col1), (A, col2), (B, col1) give [A, B], in the order the cells appear.
            SetCurrentValue(SelectedRowsProperty, AssociatedObject.SelectedCells.Select(c => c.Item).Where(item => item != System.Windows.Data.CollectionView.NewItemPlaceholder).Distinct().ToArray());
        }
    }
}
