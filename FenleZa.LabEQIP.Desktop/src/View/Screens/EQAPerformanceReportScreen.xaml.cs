/*
 * Map screen that shows one marker per site from its view model, each built by a factory taken
 * from the IoC container. The markers are rebuilt and the map refitted at construction and
 * whenever the view model raises a change for Sites; other property changes are ignored.
 */
using System.ComponentModel;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Desktop.View.Controls.MapSync;
using FenleZa.LabEQIP.Desktop.View.Map;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;
using GMap.NET.WindowsPresentation;

namespace FenleZa.LabEQIP.Desktop.View.Screens
{
	[ScreenDataContext(typeof(EQAPerformanceReportScreenViewModel))]
	public partial class EQAPerformanceReportScreen
	{
		private readonly IMapMarkersFactory _markersFactory;

		public EQAPerformanceReportScreen(object dataContext)
			: base(dataContext)
		{
			// Resolved before InitializeComponent and the first InvalidateShapes call, which needs
			// it.
			_markersFactory = SimpleIoc.Default.GetInstance<IMapMarkersFactory>();
			InitializeComponent();
			((EQAPerformanceReportScreenViewModel)DataContext).PropertyChanged += DataContext_PropertyChanged;
			InvalidateShapes();
		}

		private void DataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Sites")
			{
				InvalidateShapes();
			}
		}

		private void InvalidateShapes()
		{
			// Clearing first makes each rebuild replace the previous markers instead of adding to
			// them.
			MapView.MainMap.Markers.Clear();

			foreach (var i in ((EQAPerformanceReportScreenViewModel)DataContext).Sites)
			{
				MapView.MainMap.Markers.Add(_markersFactory.GetEQAPerformanceReportMarker(i));
			}

			// Fit map to all site markers
			MapView.MainMap.ZoomAndCenter();
		}

		public override void Dispose()
		{
			MapView.Dispose();
			base.Dispose();
		}
	}
}
