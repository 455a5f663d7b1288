/*
 * Map screen that draws one marker per site from its view model, each built by a factory taken
 * from the IoC container. The markers are rebuilt and the map refitted to them at construction and
 * again whenever the view model raises a change for Sites; other property changes are ignored.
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
	[ScreenDataContext(typeof(EquipmentUtilizationReportScreenViewModel))]
	public partial class EquipmentUtilizationReportScreen
	{
		private readonly IMapMarkersFactory _markersFactory;

		/// <summary>
		/// Casts DataContext on every access, so a DataContext of another type throws
		/// InvalidCastException here.
		/// </summary>
		private EquipmentUtilizationReportScreenViewModel ViewModel
		{
			get { return (EquipmentUtilizationReportScreenViewModel)DataContext; }
		}

		public EquipmentUtilizationReportScreen(object dataContext)
			: base(dataContext)
		{
			_markersFactory = SimpleIoc.Default.GetInstance<IMapMarkersFactory>();
			InitializeComponent();
			ViewModel.PropertyChanged += DataContext_PropertyChanged;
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

			foreach (var i in ViewModel.Sites)
			{
				MapView.MainMap.Markers.Add(_markersFactory.GetEquipmentUtilizationReportMarker(i));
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
