/*
 * Tree-based table navigator whose click handler opens or closes the tree node containing the
 * element that was clicked.
 */
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.View.Controls;
using FenleZa.LabEQIP.Desktop.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace FenleZa.LabEQIP.Desktop.View.MainWindow
{
    /// <summary>
    /// Interaction logic for TableNavigatorView.xaml
    /// </summary>
    public partial class TableNavigatorView : UserControl
    {
        public TableNavigatorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Toggles the nearest TreeViewItem ancestor of the sender; if there is none, nothing
        /// happens.
        /// </summary>
        private void ExpandTreeViewItem(object sender, RoutedEventArgs e)
        {
            var treeItem = ((DependencyObject)sender).FindParent<TreeViewItem>();
            if (treeItem != null)
            {
                treeItem.IsExpanded = !treeItem.IsExpanded;
            }
        }
    }
}
