/*
 * Defines a ButtonBase control that overrides its default style key, so WPF applies a theme style
 * keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace FenleZa.LabEQIP.Desktop.View.Controls
{
    public class MetroButton : ButtonBase
    {
        static MetroButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MetroButton), new FrameworkPropertyMetadata(typeof(MetroButton)));
        }
    }
}
