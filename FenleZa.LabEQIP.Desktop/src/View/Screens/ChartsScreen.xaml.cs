/*
 * Charts screen that finds the chart control in its own visual tree and passes PDF, PNG, SVG and
 * clipboard actions on to it. When the screen is unloaded, it saves the chart's plot as the start
 * page's chart thumbnail.
 */
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.View.Controls;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;
using FenleZa.LabEQIP.Desktop.ViewModel;

namespace FenleZa.LabEQIP.Desktop.View.Screens
{
    [ScreenDataContext(typeof(ChartsScreenViewModel))]
    public partial class ChartsScreen : ScreenBase
    {

        public ChartsScreen(object dataContext) : base(dataContext)
        {
            InitializeComponent();
            // Hooking Unloaded means the thumbnail is taken as the screen leaves the visual tree.
            Unloaded += CreateThumbnail;
        }

        private void CreateThumbnail(object sender, RoutedEventArgs routedEventArgs)
        {
            var chart = UIHelper.FindChild<ChartControl>(this);
            // The start page view model comes from the default container, so the thumbnail is set
            // on that registered instance.
            var startPage = SimpleIoc.Default.GetInstance<StartPageViewModel>();
            startPage.SetThumbnail(chart.Plot, StartPageViewModel.Thumbnail.Chart);
        }

        
        /// <summary>
        /// Each export handler searches the tree again on every click. It does nothing when the
        /// lookup returns null.
        /// </summary>
        private void ExportToPdfEventHandler(object sender, RoutedEventArgs e)
        {
            var chart = UIHelper.FindChild<ChartControl>(this);
            if (chart != null)
              chart.ExportToPdfEventHandler(sender, e);
        }

        private void ExportToPngEventHandler(object sender, RoutedEventArgs e)
        {
            var chart = UIHelper.FindChild<ChartControl>(this);
            if (chart != null)
              chart.ExportToPngEventHandler(sender, e);
        }

        private void ExportToSvgEventHandler(object sender, RoutedEventArgs e)
        {
            var chart = UIHelper.FindChild<ChartControl>(this);
            if (chart != null)
              chart.ExportToSvgEventHandler(sender, e);
        }

        /// <summary>
        /// The clipboard copy follows the same pattern as the exports: find the chart, then forward
        /// the event.
        /// </summary>
        private void CopyToClipboardEventHandler(object sender, RoutedEventArgs e)
        {
            var chart = UIHelper.FindChild<ChartControl>(this);
            if (chart != null)
              chart.CopyToClipboardEventHandler(sender, e);   
        }
    }
}
