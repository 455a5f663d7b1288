/*
 * Start page screen that shows chart and map thumbnails. It copies each image from the view model
 * into its Image control whenever the view model reports that the matching property changed.
 */
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Desktop.View.Screens;
using FenleZa.LabEQIP.Desktop.ViewModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FenleZa.LabEQIP.Desktop.View.MainWindow
{
    /// <summary>
    /// Interaction logic for StartPageView.xaml
    /// </summary>
    [ScreenDataContext(typeof(StartPageViewModel))]
    public partial class StartPageView : ScreenBase
    {
        public StartPageView(object dataContext)
            : base(dataContext)
        {
            InitializeComponent();

            // Subscribes to the container's StartPageViewModel instance, not necessarily the
            // dataContext passed to the base class.
            SimpleIoc.Default.GetInstance<StartPageViewModel>().PropertyChanged += StartPageViewModelPropertyChanged;
        }

        private void StartPageViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property names are matched as plain strings, so renaming either view model
            // property silently stops that thumbnail from updating.
            switch (e.PropertyName)
            {
                case "ChartThumbnail":
                    ChartThumbnail.Source = ((StartPageViewModel)sender).ChartThumbnail;
                    break;
                case "MapThumbnail":
                    MapThumbnail.Source = ((StartPageViewModel)sender).MapThumbnail;
                    break;
            }
        }
    }
}
