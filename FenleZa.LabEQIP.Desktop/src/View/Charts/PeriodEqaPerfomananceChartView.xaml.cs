/*
 * Code-behind for a period EQA performance chart. It hooks the plot to redraw when the view model
 * replaces its chart model, and it resets the filter controls on demand.
 */
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.ViewModel.Charts;
using System;
using System.Windows;
using System.Windows.Controls;

namespace FenleZa.LabEQIP.Desktop.View.Charts
{
    /// <summary>
    /// Interaction logic for PeriodEqaPerfomananceChartView.xaml
    /// </summary>
    public partial class PeriodEqaPerfomananceChartView
    {
        public PeriodEqaPerfomananceChartView()
        {
            InitializeComponent();
            InitializeComponent(PlotView);

            // The data context is read right after InitializeComponent; if the XAML sets none, it
            // is null and no redraw subscription is made.
            PeriodEqaPerfomananceChartViewModel chartViewModel = DataContext as PeriodEqaPerfomananceChartViewModel;
            if (chartViewModel != null)
                chartViewModel.ChartModelChanged += InvalidatePlotEventHandler;
        }

        /// <summary>
        /// Resets the range to the last 30 days ending today (for example, on 31 March, from 1
        /// March) and sets every descendant ComboBox to its first entry.
        /// </summary>
        private void ClearAllFilters(object sender, RoutedEventArgs e)
        {
            DateTo.SelectedDate = DateTime.Today.Date;
            DateFrom.SelectedDate = DateTime.Today.AddDays(-30).Date;
            foreach (ComboBox comboBox in this.FindChildren<ComboBox>())
                comboBox.SelectedIndex = 0;
        }
    }
}
