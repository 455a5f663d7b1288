/*
 * Keeps a bindable string in step with the sort descriptions of the grid's default collection
 * view. On attach it hooks the CollectionChanged event of that view's SortDescriptions. On each
 * change it rebuilds the whole string from the collection, formatting each entry as a bracketed
 * property name with ASC or DESC. Detaching unhooks the handler.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interactivity;

namespace FenleZa.LabEQIP.Desktop.View.Controls.FilteringDataGrid
{
    public class DataGridSortDescriptionsStringProvider : Behavior<DataGrid>
    {
        /// <summary>
        /// Starts as the empty string and stays so until the sort collection first changes, because
        /// attaching does not compute it.
        /// </summary>
        public static readonly DependencyProperty SortDescriptionsStringProperty =
            DependencyProperty.Register("SortDescriptionsString", typeof(string),
                typeof(DataGridSortDescriptionsStringProvider), new PropertyMetadata(string.Empty));

        public string SortDescriptionsString
        {
            get { return (string)GetValue(SortDescriptionsStringProperty); }
            set { SetValue(SortDescriptionsStringProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Subscribes to the default view of the ItemsSource present at attach time; a source
            // replaced later is not followed.
            var vw = CollectionViewSource.GetDefaultView(AssociatedObject.ItemsSource);
            if (vw.SortDescriptions != null)
                ((INotifyCollectionChanged)vw.SortDescriptions).CollectionChanged += SortDescriptions_CollectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            // The view is looked up again from the ItemsSource present at detach time.
            var vw = CollectionViewSource.GetDefaultView(AssociatedObject.ItemsSource);
            if (vw.SortDescriptions != null)
                ((INotifyCollectionChanged)vw.SortDescriptions).CollectionChanged -= SortDescriptions_CollectionChanged;
        }

        private void SortDescriptions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var coll = sender as SortDescriptionCollection;
            // Only a SortDescriptionCollection sender updates the string; any other sender leaves
            // it unchanged.
            if (coll == null) return;

            // Rebuilt from the full collection on every change, so adds, removes, moves and resets
            // all give the complete current order.
            SortDescriptionsString = ConstructSortDescriptionsString(coll);
        }

        private static string ConstructSortDescriptionsString(IEnumerable<SortDescription> sortDescriptions)
        {
            // Entries keep their sort priority, e.g. sorts on Site then Date give
            // "[Site] DESC, [Date] ASC".
            var sortConditions = from sd in sortDescriptions
                                 select string.Format("[{0}] {1}", sd.PropertyName, (sd.Direction == ListSortDirection.Ascending) ? "ASC" : "DESC");
            // An emptied sort collection joins to the empty string.
            return string.Join(", ", sortConditions);
        }
    }
}
