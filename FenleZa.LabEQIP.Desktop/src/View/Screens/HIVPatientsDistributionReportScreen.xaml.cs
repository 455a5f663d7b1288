/*
 * Map screen that draws one marker per site, colored by the view model's MarkerColor, using a
 * factory taken from the IoC container. The markers are cleared, rebuilt and the map refitted at
 * construction and whenever Sites or MarkerColor changes.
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
	[ScreenDataContext(typeof(HIVPatientsDistributionReportScreenViewModel))]
	public partial class HIVPatientsDistributionReportScreen
	{
		private readonly IMapMarkersFactory _markersFactory;

		private HIVPatientsDistributionReportScreenViewModel ViewModel
		{
			get { return (HIVPatientsDistributionReportScreenViewModel)DataContext; }
		}

		public HIVPatientsDistributionReportScreen(object dataContext)
			: base(dataContext)
		{
			_markersFactory = SimpleIoc.Default.GetInstance<IMapMarkersFactory>();
			InitializeComponent();
			ViewModel.PropertyChanged += DataContext_PropertyChanged;
			InvalidateShapes();
		}

		private void DataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// MarkerColor is checked as well because the color is passed in when each marker is
			// created, so a color change has to rebuild every marker.
			if (e.PropertyName == "Sites" || e.PropertyName == "MarkerColor")
			{
				InvalidateShapes();
			}
		}

		private void InvalidateShapes()
		{
			MapView.MainMap.Markers.Clear();

			foreach (var i in ViewModel.Sites)
				MapView.MainMap.Markers.Add(_markersFactory.GetHIVPatientsDistributionReportMarker(ViewModel.MarkerColor, i));

			// Fit map to all site markers
			MapView.MainMap.ZoomAndCenter();
		}

		public override void Dispose()
		{
			// The map view is released before the base screen's own disposal.
			MapView.Dispose();
			base.Dispose();
		}
	}
}
