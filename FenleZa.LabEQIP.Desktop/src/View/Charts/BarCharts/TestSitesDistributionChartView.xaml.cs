/*
 * Bar chart view that links its plot to the chart base, labels its bars with plain values, and
 * redraws when the chart model changes.
 */
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.ViewModel.Charts.BarCharts;
using OxyPlot.Series;
using System.Windows.Controls;
using FenleZa.LabEQIP.Desktop.View.Controls;

namespace FenleZa.LabEQIP.Desktop.View.Charts.BarCharts
{
	public partial class TestSitesDistributionChartView : ChartControl
	{
		public TestSitesDistributionChartView()
		{
			InitializeComponent();
			InitializeComponent(PlotView);
			TestType.LabelFormatString = "{0}";
			// Wiring is skipped if DataContext is not this view model type.
			var viewModel = DataContext as TestSitesDistributionChartViewModel;

			if (viewModel != null)
				viewModel.ChartModelChanged += InvalidatePlotEventHandler;
		}
	}
}
