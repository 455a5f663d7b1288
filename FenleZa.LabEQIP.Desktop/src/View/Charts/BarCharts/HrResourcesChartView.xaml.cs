/*
 * Bar chart view that links its plot to the chart base and redraws when the view model reports a
 * new chart model.
 */
using FenleZa.LabEQIP.Desktop.Core;
using OxyPlot.Series;
using System.Windows.Controls;
using FenleZa.LabEQIP.Desktop.View.Controls;
using FenleZa.LabEQIP.Desktop.ViewModel.Charts.BarCharts;

namespace FenleZa.LabEQIP.Desktop.View.Charts.BarCharts
{
	public partial class HrResourcesChartView : ChartControl
	{
		public HrResourcesChartView()
		{
			InitializeComponent();
			InitializeComponent(PlotView);
			// The "{0}" format prints each bar's plain value as its label.
			AvailableResources.LabelFormatString = "{0}";
			RequiredResources.LabelFormatString = "{0}";
			var viewModel = DataContext as HrResourcesChartViewModel;

			if (viewModel != null)
				viewModel.ChartModelChanged += InvalidatePlotEventHandler;
		}
	}
}
