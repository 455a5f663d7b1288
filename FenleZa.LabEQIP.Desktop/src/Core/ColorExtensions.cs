/*
 * Converts a WPF media color to a System.Drawing color, copying alpha, red, green and blue
 * unchanged.
 */
using System.Drawing;
using MediaColor = System.Windows.Media.Color;

namespace FenleZa.LabEQIP.Desktop.Core
{
    public static class ColorExtensions
    {
        public static Color ConvertToDrawingColor(this MediaColor color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
