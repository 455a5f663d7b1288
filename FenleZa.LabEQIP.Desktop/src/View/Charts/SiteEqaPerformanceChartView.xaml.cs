/*
 * Builds the site EQA performance chart view from its XAML, passes PlotView to the base control's
 * InitializeComponent overload, and hooks InvalidatePlotEventHandler to the view model's
 * ChartModelChanged event.
 */
using System.Windows;
using System.Windows.Controls;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.View.Controls;
using FenleZa.LabEQIP.Desktop.ViewModel.Charts;

namespace FenleZa.LabEQIP.Desktop.View.Charts
{
	public partial class SiteEqaPerformanceChartView : ChartControl
	{
		public SiteEqaPerformanceChartView()
		{
			InitializeComponent();
			InitializeComponent(PlotView);

			// DataContext holds the XAML-declared view model only after InitializeComponent runs.
			// Any other type leaves ChartModelChanged unhooked.
			var viewModel = DataContext as SiteEqaPerformanceChartViewModel;

			if (viewModel != null)
				viewModel.ChartModelChanged += InvalidatePlotEventHandler;
		}

		/// <summary>
		/// Sets every ComboBox that UIHelper.FindChildren finds under this view back to index 0; no
		/// dates are reset here.
		/// </summary>
		private void ClearAllFilters(object sender, RoutedEventArgs e)
		{
			var comboBoxes = UIHelper.FindChildren<ComboBox>(this);

			foreach (ComboBox comboBox in comboBoxes)
				comboBox.SelectedIndex = 0;
		}
	}
}
