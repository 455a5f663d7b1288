/*
 * Side-by-side map screen comparing two network layers: each map gets markers for its own layer
 * from a factory, given the shared comparison result. Zoom and drag on either map are mirrored
 * onto the other. Markers are built once the screen has loaded and again whenever
 * NetworksCompareResult changes, after which both maps zoom to one rectangle covering all markers.
 */
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Desktop.View.Controls.MapSync;
using FenleZa.LabEQIP.Desktop.View.Map;
using FenleZa.LabEQIP.Desktop.ViewModel.OutputReport;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;

namespace FenleZa.LabEQIP.Desktop.View.Screens
{
	[ScreenDataContext(typeof (OutputReportScreenViewModel))]
	public partial class OutputReportScreen
	{
		private readonly IMapMarkersFactory _markersFactory;

		public OutputReportScreen(object dataContext)
			: base(dataContext)
		{
			_markersFactory = SimpleIoc.Default.GetInstance<IMapMarkersFactory>();
			InitializeComponent();
			((IOutputReport)DataContext).PropertyChanged += DataContext_PropertyChanged;

			// Each map forwards its zoom and drag to the other, in both directions.
			MapView1.MainMap.OnMapZoomChanged += () => SyncMapsZoom(MapView1.MainMap, MapView2.MainMap);
			MapView1.MainMap.OnMapDrag += () => SyncMapsOffset(MapView1.MainMap, MapView2.MainMap);
			MapView2.MainMap.OnMapZoomChanged += () => SyncMapsZoom(MapView2.MainMap, MapView1.MainMap);
			MapView2.MainMap.OnMapDrag += () => SyncMapsOffset(MapView2.MainMap, MapView1.MainMap);

			// The first drawing of both maps runs when the screen raises Loaded, not in the
			// constructor.
			Loaded += (sender, args) => InvalidateMaps(MapView1.MainMap, MapView2.MainMap);
		}

		private void SyncMapsZoom(MapControl zoomingMap, MapControl syncWithMap)
		{
			// Fits the other map to the exact area the zooming map now shows.
			syncWithMap.SetZoomToFitRect(zoomingMap.ViewArea);
		}

		private void SyncMapsOffset(MapControl draggingMap, MapControl syncWithMap)
		{
			// Leaves the other map alone while the user is dragging it.
			if (syncWithMap.IsDragging) return;

			// With the other map at X 500 and the dragged map at 480, offsetX is 20; the casts
			// drop fractions.
			var offsetX = (int) (syncWithMap.PositionPixel.X - draggingMap.PositionPixel.X);
			var offsetY = (int) (syncWithMap.PositionPixel.Y - draggingMap.PositionPixel.Y);

			syncWithMap.Offset(offsetX, offsetY);
		}

		private void SyncMaps(MapControl map1, MapControl map2)
		{
			var rect1 = map1.GetRectOfAllMarkers();
			var rect2 = map2.GetRectOfAllMarkers();

			// Falls back to whichever rectangle exists; with no markers on either map, both zooms
			// are left unchanged.
			var result = GMap.NET.RectLatLng.Empty;
			if (rect1.HasValue && rect2.HasValue)
				result = GMap.NET.RectLatLng.Union(rect1.Value, rect2.Value);
			else if (rect1.HasValue)
				result = rect1.Value;
			else if (rect2.HasValue)
				result = rect2.Value;

			if (result.IsEmpty) return;

			map1.SetZoomToFitRect(result);
			map2.SetZoomToFitRect(result);
		}

		private void DataContext_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "NetworksCompareResult")
			{
				InvalidateMaps(MapView1.MainMap, MapView2.MainMap);
			}
		}

		private void InvalidateMaps(MapControl map1, MapControl map2)
		{
			var outputReport = (IOutputReport) DataContext;
			InvalidateMap(map1, outputReport.NetworkLayer1, outputReport.NetworksCompareResult);
			InvalidateMap(map2, outputReport.NetworkLayer2, outputReport.NetworksCompareResult);
			// Sync runs after both maps are filled so the rectangles include the new markers.
			SyncMaps(map1, map2);
		}

		private void InvalidateMap(MapControl map, IOutputReportMapLayer networkLayer, NetworkLayerCompareResult compareResult)
		{
			map.Markers.Clear();
			_markersFactory
				.GetOutputReportMarkers(networkLayer, compareResult)
				.ForEach(m => map.Markers.Add(m));
		}

		public override void Dispose()
		{
			MapView1.Dispose();
			MapView2.Dispose();
			base.Dispose();
		}
	}
}
