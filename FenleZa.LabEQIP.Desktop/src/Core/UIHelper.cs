using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using FenleZa.LabEQIP.Desktop.View.Controls.FilteringDataGrid;

namespace FenleZa.LabEQIP.Desktop.Core
{
    /// <summary>
    /// Window and visual tree lookups for views and view models.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Returns the active window of the application or, when the application is not active,
        /// its most recently opened visible window; null when it has none.
        /// </summary>
        public static Window GetActiveWindow()
        {
            List<Window> windows = Application.Current.Windows.OfType<Window>().ToList();
            return windows.FirstOrDefault(w => w.IsActive) ?? windows.LastOrDefault(w => w.IsVisible);
        }

        /// <summary>
        /// Returns the first descendant of type T in the visual tree, depth first. With a name, the
        /// descendant must also carry that name; a null or empty name matches any.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string childName = null) where T : DependencyObject
        {
            return parent.FindChildren<T>().FirstOrDefault(child =>
                string.IsNullOrEmpty(childName) || (child as FrameworkElement)?.Name == childName);
        }

        /// <summary>
        /// Returns every descendant of type T in the visual tree, depth first.
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                    yield return (T)child;

                foreach (T descendant in child.FindChildren<T>())
                    yield return descendant;
            }
        }

        /// <summary>
        /// Returns the nearest ancestor of type T. Elements outside the visual tree, such as a Run
        /// inside a TextBlock, are followed through their logical parent.
        /// </summary>
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = GetParent(child);
            while (parent != null && !(parent is T))
                parent = GetParent(parent);
            return (T)parent;
        }

        /// <summary>
        /// Returns the nearest ancestor of type T in the visual tree.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
                parent = VisualTreeHelper.GetParent(parent);
            return (T)parent;
        }

        /// <summary>
        /// Returns the path of the binding that shows the column's value, or the column's sort
        /// path when it has no such binding.
        /// </summary>
        public static string GetBindingPath(DataGridColumn column)
        {
            BindingBase binding = null;
            if (column is DataGridBoundColumn)
                binding = ((DataGridBoundColumn)column).Binding;
            else if (column is DataGridComboBoxColumn)
                binding = ((DataGridComboBoxColumn)column).SelectedItemBinding ?? ((DataGridComboBoxColumn)column).SelectedValueBinding;
            else if (column is DataGridDatePickerColumn)
                binding = ((DataGridDatePickerColumn)column).Binding;

            var pathBinding = binding as Binding;
            return pathBinding != null && pathBinding.Path != null ? pathBinding.Path.Path : column.SortMemberPath;
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            if (child is Visual || child is Visual3D)
                return VisualTreeHelper.GetParent(child);
            return LogicalTreeHelper.GetParent(child);
        }
    }
}
