/*
 * Map layer of figure shapes, drawn with an outline thickness and colour plus a fill colour and
 * fill opacity.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;
using FenleZa.LabEQIP.Desktop.Services.ShpService;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Map.Interfaces
{
	public interface IShapeLayer : IMapLayer, INotifyPropertyChanged
	{
		double LineThickness { get; set; }
		Brush LineColor { get; set; }
		Brush FillColor { get; set; }
		double FillOpacity { get; set; }
		/// <summary>
		/// Shapes is observable, so views can track added and removed figures.
		/// </summary>
		ObservableCollection<FigureShape> Shapes { get; }
	}
}
