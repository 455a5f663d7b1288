/*
 * Attaches to a ScrollViewer and makes it follow the horizontal offset of the other ScrollViewer
 * set in SyncWith. The property-changed callback moves the ScrollChanged handler from the old
 * SyncWith viewer to the new one. Each scroll event on that viewer then copies its horizontal
 * offset to the associated viewer. The link runs one way, and the vertical offset is left alone.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace FenleZa.LabEQIP.Desktop.View.Controls.FilteringDataGrid
{
    public class ScrollViewerSyncBehavior : Behavior<ScrollViewer>
    {
        public static readonly DependencyProperty SyncWithProperty =
            DependencyProperty.Register("SyncWith", typeof(ScrollViewer), typeof(ScrollViewerSyncBehavior),
                new PropertyMetadata(null, SyncWith_PropertyChanged));

        public ScrollViewer SyncWith
        {
            get { return (ScrollViewer)GetValue(SyncWithProperty); }
            set { SetValue(SyncWithProperty, value); }
        }

        /// <summary>
        /// Runs on each SyncWith change, including a change back to null. It unsubscribes from the
        /// old viewer first, so a replaced viewer stops driving this behavior.
        /// </summary>
        private static void SyncWith_PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var scrollViewerSyncBehavior = (ScrollViewerSyncBehavior)obj;
            if (e.OldValue != null)
                ((ScrollViewer)e.OldValue).ScrollChanged -= scrollViewerSyncBehavior.SyncWith_OnScrollChanged;

            if (e.NewValue != null)
                ((ScrollViewer)e.NewValue).ScrollChanged += scrollViewerSyncBehavior.SyncWith_OnScrollChanged;
        }

        private void SyncWith_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The check covers scroll events raised while the behavior has no associated viewer or
            // no SyncWith value.
            if (AssociatedObject != null && SyncWith != null)
                AssociatedObject.ScrollToHorizontalOffset(SyncWith.HorizontalOffset);
        }
    }
}
