/*
 * Two OxyPlot-based WPF chart controls. ChartControl does not create a plot of its own. It works
 * on a PlotView handed to it through InitializeComponent, and its handlers reset the axes, save
 * the plot as PNG, PDF or SVG through a save dialog, or copy it to the clipboard, reporting
 * failures in message boxes. PieChartControl is itself a PlotView. Whenever any of its three
 * integer score properties changes, it rebuilds one pie series from all three current values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FenleZa.LabEQIP.Common;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.Services.IOServices;
using Microsoft.Win32;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.Wpf;
using Axis = OxyPlot.Wpf.Axis;

namespace FenleZa.LabEQIP.Desktop.View.Controls
{
	/// <summary>
	/// Only the invalidate handler checks for a missing PlotView; the export, copy and thumbnail
	/// members pass the stored PlotView on as it is.
	/// </summary>
	public class ChartControl : UserControl
	{
		#region Fields and properties

		private PlotView _plotView;
		public PlotView Plot { get { return _plotView; } }

		#endregion

		#region Ctor

		/// <summary>
		/// Stores the PlotView that every handler and CreateThumbnail act on; calling it again
		/// replaces that target.
		/// </summary>
		public void InitializeComponent( PlotView plotView )
		{
			_plotView = plotView;
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Resets every axis of the current model to its automatic range. Zooming is switched on
		/// only for the reset and is switched off again afterwards, so the axes end up
		/// non-zoomable.
		/// </summary>
		public void InvalidatePlotEventHandler( object sender, EventArgs e )
		{
			if ( _plotView == null )
				return;
			// Fixes issue of all data series temporarily disappearing when resetting the model
			ZoomEnable( true );
			_plotView.ActualModel.ResetAllAxes();
			ZoomEnable( false );
		}

		/// <summary>
		/// Asks for a target path and writes the plot as PNG; cancelling the dialog writes nothing.
		/// The PDF and SVG handlers below follow the same pattern with their own filter and export
		/// call.
		/// </summary>
		public void ExportToPngEventHandler( object sender, RoutedEventArgs e )
		{
			try
			{
				SaveFileDialog fileDialog = new SaveFileDialog
				{
					Filter = @"Png files (*.png)|*.png"
				};
				if ( fileDialog.ShowDialog() == true )
					ChartExport.ExportToPng( _plotView, fileDialog.FileName, false );
			}
			catch ( ArgumentNullException )
			{
				// An ArgumentNullException from the export is shown as the empty-chart message
				// rather than as an error; any other exception is shown with its message inserted
				// into the export-error text.
				MessageBox.Show( UIHelper.GetActiveWindow(), StringResources.Chart_Empty, StringResources.Chart_Title );
			}
			catch ( Exception ex )
			{
				MessageBox.Show( UIHelper.GetActiveWindow(), string.Format( StringResources.Chart_ExportError, ex.Message ), StringResources.Chart_Title );
			}
		}

		public void ExportToPdfEventHandler( object sender, RoutedEventArgs e )
		{
			try
			{
				SaveFileDialog fileDialog = new SaveFileDialog
				{
					Filter = @"Pdf files (*.pdf)|*.pdf"
				};
				if ( fileDialog.ShowDialog() == true )
					ChartExport.ExportToPdf( _plotView, fileDialog.FileName, false );
			}
			catch ( ArgumentNullException )
			{
				MessageBox.Show( UIHelper.GetActiveWindow(), StringResources.Chart_Empty, StringResources.Chart_Title );
			}
			catch ( Exception ex )
			{
				MessageBox.Show( UIHelper.GetActiveWindow(), string.Format( StringResources.Chart_ExportError, ex.Message ), StringResources.Chart_Title );
			}
		}

		public void ExportToSvgEventHandler( object sender, RoutedEventArgs e )
		{
			try
			{
				SaveFileDialog fileDialog = new SaveFileDialog
				{
					Filter = @"Svg files (*.svg)|*.svg"
				};
				if ( fileDialog.ShowDialog() == true )
					ChartExport.ExportToSvg( _plotView, fileDialog.FileName, false );
			}
			catch ( ArgumentNullException )
			{
				MessageBox.Show( UIHelper.GetActiveWindow(), StringResources.Chart_Empty, StringResources.Chart_Title );
			}
			catch ( Exception ex )
			{
				MessageBox.Show( UIHelper.GetActiveWindow(), string.Format( StringResources.Chart_ExportError, ex.Message ), StringResources.Chart_Title );
			}
		}

		/// <summary>
		/// Copies the plot and confirms with a message naming the PlotView title. Only
		/// ArgumentNullException is caught here, so other failures propagate to the caller.
		/// </summary>
		public void CopyToClipboardEventHandler( object sender, RoutedEventArgs e )
		{
			try
			{
				ChartExport.CopyToClipboard( _plotView );
				MessageBox.Show( UIHelper.GetActiveWindow(), string.Format( StringResources.Chart_ClipboardCopy, _plotView.Title ), StringResources.Chart_Title );
			}
			catch ( ArgumentNullException )
			{
				MessageBox.Show( UIHelper.GetActiveWindow(), StringResources.Chart_Empty, StringResources.Chart_Title );
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Writes the plot as PNG to a caller-given path with no dialog and no exception handling,
		/// so export failures reach the caller.
		/// </summary>
		public void CreateThumbnail( string fileName )
		{
			ChartExport.ExportToPng( _plotView, fileName, false );
		}

		/// <summary>
		/// Sets IsZoomEnabled on every axis declared on the PlotView, then redraws with refreshData
		/// true so the series data are processed again.
		/// </summary>
		private void ZoomEnable( bool enable )
		{
			_plotView.Axes.ToList().ForEach( a => a.IsZoomEnabled = enable );
			_plotView.InvalidatePlot( refreshData: true );
		}

		#endregion
	}

	public class PieChartControl : PlotView
	{
		/// <summary>
		/// All three score properties default to 0 and share one change callback. Setting any of
		/// them rebuilds the whole pie from the current values of all three, so setting all three
		/// in a row rebuilds it three times.
		/// </summary>
		public static readonly DependencyProperty ScoresFailedProperty =
			DependencyProperty.Register( "ScoresFailed", typeof(int), typeof(PieChartControl), new FrameworkPropertyMetadata(0, ScoresProperty_Changed));

		public static readonly DependencyProperty ScoresPassedProperty =
			DependencyProperty.Register( "ScoresPassed", typeof(int), typeof(PieChartControl), new FrameworkPropertyMetadata(0, ScoresProperty_Changed));

		public static readonly DependencyProperty ScoresNotAvailableProperty =
			DependencyProperty.Register( "ScoresNotAvailable", typeof(int), typeof(PieChartControl), new FrameworkPropertyMetadata(0, ScoresProperty_Changed));

		public int ScoresFailed
		{
			get { return (int)GetValue( ScoresFailedProperty ); }
			set { SetValue( ScoresFailedProperty, value ); }
		}

		public int ScoresPassed
		{
			get { return (int)GetValue( ScoresPassedProperty ); }
			set { SetValue( ScoresPassedProperty, value ); }
		}

		public int ScoresNotAvailable
		{
			get { return (int)GetValue( ScoresNotAvailableProperty ); }
			set { SetValue( ScoresNotAvailableProperty, value ); }
		}

		public PieChartControl()
		{
			Model = new PlotModel { Title = "EQA Summary" };
		}

		private static void ScoresProperty_Changed( object sender, DependencyPropertyChangedEventArgs e )
		{
			PieChartControl control = sender as PieChartControl;
			if ( control == null )
				return;

			// Clear any previous data before populating the new data points
			control.Model.Series.Clear();

			// Create and fill a pie chart series.
			PieSeries pieSeries = new PieSeries
			{
				InsideLabelColor = OxyColors.White,
				Stroke = OxyColors.Black,
				InnerDiameter = 0.1,
				ExplodedDistance = 0, 
				AngleSpan = 360,
				StartAngle = 270,
				InsideLabelPosition = 0.4
			};

			// Only strictly positive counts get a slice, in the order passed, failed, not
			// available; zero and negative counts are left out. For example, passed 3, failed 0
			// and not available 1 give two slices covering three quarters and one quarter.
			if ( control.ScoresPassed > 0 )
				pieSeries.Slices.Add( new PieSlice( StringResources.PieChart_Passed, control.ScoresPassed )
				{
					IsExploded = true,
					Fill = OxyColors.LimeGreen
				} );

			if ( control.ScoresFailed > 0 )
				pieSeries.Slices.Add( new PieSlice( StringResources.PieChart_Failed, control.ScoresFailed )
				{
					IsExploded = true,
					Fill = OxyColors.OrangeRed
				} );

			if ( control.ScoresNotAvailable > 0 )
				pieSeries.Slices.Add( new PieSlice( StringResources.PieChart_NotAvailable, control.ScoresNotAvailable )
				{
					IsExploded = true,
					Fill = OxyColors.LightGray
				} );

			// With no positive count the series would have no slices, so a single placeholder
			// slice of value 1 fills the whole circle.
			if ( !pieSeries.Slices.Any() )
				pieSeries.Slices.Add( new PieSlice( StringResources.PieChart_NoResults, 1 )
				{
					IsExploded = true,
					Fill = OxyColors.SkyBlue
				} );

			control.Model.Series.Add( pieSeries );
			// Passing true makes the model update its data from the new series before redrawing.
			control.Model.InvalidatePlot( true );
		}
	}
}
