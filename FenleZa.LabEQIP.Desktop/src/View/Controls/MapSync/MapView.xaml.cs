/*
 * A map view with zoom buttons that can export a screenshot of itself as JPEG or PNG. It resolves
 * its thumbnail and export services from the SimpleIoc container each time they are used.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.IOServices;

namespace FenleZa.LabEQIP.Desktop.View.Controls.MapSync
{
	public partial class MapView : IDisposable
	{
		public MapView()
		{
			InitializeComponent();
			MainMap.IgnoreMarkerOnMouseWheel = true;
			MainMap.CenterCrossPen = null;
		}

		private void ZoomIn_Click( object sender, RoutedEventArgs e )
		{
			MainMap.Zoom += 1;
		}

		private void ZoomOut_Click( object sender, RoutedEventArgs e )
		{
			MainMap.Zoom -= 1;
		}

		/// <summary>
		/// Each read takes a fresh screenshot of the whole control through the thumbnail service
		/// and wraps it in a BitmapFrame.
		/// </summary>
		public BitmapFrame CurrentView
		{
			get
			{
				var thumbnailService = SimpleIoc.Default.GetInstance<IThumbnailService>();
				return BitmapFrame.Create( thumbnailService.GetScreenshot( this ) );
			}
		}

		public void ExportToJpgEventHandler( object sender, RoutedEventArgs e )
		{
			var bitmapExport = SimpleIoc.Default.GetInstance<IBitmapExport>();
			bitmapExport.ExportToJpeg( CurrentView );
		}

		public void ExportToPngEventHandler( object sender, RoutedEventArgs e )
		{
			var bitmapExport = SimpleIoc.Default.GetInstance<IBitmapExport>();
			bitmapExport.ExportToPng( CurrentView );
		}

		/// <summary>
		/// Cancels the map manager's tile caching first, then disposes the map itself.
		/// </summary>
		public void Dispose()
		{
			MainMap.Manager.CancelTileCaching();
			MainMap.Dispose();
		}
	}
}
