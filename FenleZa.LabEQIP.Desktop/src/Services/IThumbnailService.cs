/*
 * Renders a UI element to a bitmap as a screenshot, a thumbnail, or a thumbnail that is also saved
 * to a file.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace FenleZa.LabEQIP.Desktop.Services
{
	public interface IThumbnailService
	{
		BitmapSource GetScreenshot(UIElement source);
		BitmapSource GetThumbnail(UIElement source);
		BitmapSource SaveThumbnail(UIElement source, string fileName);
	}
}
