using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace FenleZa.LabEQIP.Desktop.View.Controls.FilteringDataGrid
{
    /// <summary>
    /// Keeps the column header sort arrows matching the view's SortDescriptions when they are
    /// changed from code.
    /// </summary>
    public class DataGridSortDescriptionsSyncBehavior : Behavior<DataGrid>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            var vw = CollectionViewSource.GetDefaultView(AssociatedObject.ItemsSource);
            if (vw.SortDescriptions != null)
                ((INotifyCollectionChanged)vw.SortDescriptions).CollectionChanged += SortDescriptions_CollectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            var vw = CollectionViewSource.GetDefaultView(AssociatedObject.ItemsSource);
            if (vw.SortDescriptions != null)
                ((INotifyCollectionChanged)vw.SortDescriptions).CollectionChanged -= SortDescriptions_CollectionChanged;
        }

        private void SortDescriptions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Respond to the user changing the order of SortDescriptions programattically (rather than via a DataGrid column header).
            // This keeps the visual sorting indication in sync with the underlying ICollectionView's SortDescriptions.
            
            // Reset all columns first.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var column in AssociatedObject.Columns)
                    column.SortDirection = null;
            }

            // Update indication for any added/removed SortDescriptions.
            
            // Removed ones first, so a Move or Replace on the same property keeps its new arrow.
            if (e.OldItems != null)
            {
                // Set order on the associated DataGridColumn to null.
                foreach (SortDescription sort in e.OldItems)
                    SetSortDirection(sort.PropertyName, null);
            }

            if (e.NewItems != null)
            {
                // Indicate order on the associated DataGridColumn.
                foreach (SortDescription sort in e.NewItems)
                    SetSortDirection(sort.PropertyName, sort.Direction);
            }
        }

        private void SetSortDirection(string sortMemberPath, ListSortDirection? direction)
        {
            // Only the first column whose SortMemberPath matches is updated; sort descriptions
            // with no matching column are ignored.
            var column = AssociatedObject.Columns.FirstOrDefault(c => c.SortMemberPath == sortMemberPath);
            if (column != null)
            {
                column.SortDirection = direction;
            }
        }
    }
}
