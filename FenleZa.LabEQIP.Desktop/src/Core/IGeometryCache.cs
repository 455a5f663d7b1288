using System.Windows.Media;

namespace FenleZa.LabEQIP.Desktop.Core
{
	public interface IGeometryCache
	{
		/// <summary>
		/// Supplies a Geometry for WPF path markup at a given size.
		/// </summary>
		Geometry GetGeometry(string shape, double size);
	}
}
