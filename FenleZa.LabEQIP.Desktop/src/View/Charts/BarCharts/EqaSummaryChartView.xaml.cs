/*
 * Chart view that hooks its plot into the shared chart base, redraws when the view model's chart
 * model changes, and resets its filters.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.View.Controls;
using FenleZa.LabEQIP.Desktop.ViewModel.Charts;

namespace FenleZa.LabEQIP.Desktop.View.Charts.BarCharts
{
	public partial class EqaSummaryChartView : ChartControl
	{
		public EqaSummaryChartView()
		{
			InitializeComponent();
			InitializeComponent(PlotView);
			
			// Only a view model already set as DataContext at construction gets its change event
			// wired.
			var viewModel = DataContext as PeriodEqaPerfomananceChartViewModel;

			if (viewModel != null)
				viewModel.ChartModelChanged += InvalidatePlotEventHandler;
		}

		private void ClearAllFilters(object sender, RoutedEventArgs e)
		{
			// The reset gives a 30-day window ending today, and every child combo box goes back to
			// its first entry.
			DateTo.SelectedDate = DateTime.Today.Date;
			DateFrom.SelectedDate = DateTime.Today.AddDays(-30).Date;
			var comboBoxes = UIHelper.FindChildren<ComboBox>(this);

			foreach (ComboBox comboBox in comboBoxes)
				comboBox.SelectedIndex = 0;
		}
	}
}
