/*
 * Publishes the attached DataGrid's number of data rows as a bindable RowsCount. It is set once on
 * attach and again whenever the grid's Items collection reports a Count change.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace FenleZa.LabEQIP.Desktop.View.Controls.FilteringDataGrid
{
    public class DataGridRowsCountProvider : Behavior<DataGrid>
    {
        public static readonly DependencyProperty RowsCountProperty =
            DependencyProperty.Register("RowsCount", typeof(int),
                typeof(DataGridRowsCountProvider), new PropertyMetadata(default(int)));

        public int RowsCount
        {
            get { return (int)GetValue(RowsCountProperty); }
            set { SetValue(RowsCountProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Measured at attach time as the Count notification below measures later changes.
            Items_PropertyChanged(AssociatedObject.Items, new PropertyChangedEventArgs("Count"));
            INotifyPropertyChanged items = AssociatedObject.Items;
            if (items != null) items.PropertyChanged += Items_PropertyChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unsubscribing on detach stops the Items collection from holding and calling this
            // behavior.
            INotifyPropertyChanged items = AssociatedObject.Items;
            if (items != null) items.PropertyChanged -= Items_PropertyChanged;
        }

        private void Items_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Count")
            {
                // When CanUserAddRows is true, the new-item placeholder is counted in Items, so
                // one is subtracted: ten data items plus the placeholder give Count 11 and
                // RowsCount 10.
                RowsCount = AssociatedObject.CanUserAddRows ? AssociatedObject.Items.Count - 1 : AssociatedObject.Items.Count;
            }
        }
    }
}
