/*
 * Writes a rendered BitmapFrame out as a PNG or a JPEG image.
 */
using System.Windows.Media.Imaging;

namespace FenleZa.LabEQIP.Desktop.Services.IOServices
{
	public interface IBitmapExport
	{
		void ExportToPng(BitmapFrame bitmapFrame);
		void ExportToJpeg(BitmapFrame bitmapFrame);
	}
}
