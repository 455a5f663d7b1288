/*
 * Base for screens. It takes the view model as its data context, reports whether the view model
 * allows closing, and disposes the view model with the screen. It also captures the screen through
 * the thumbnail service so it can be exported as JPEG or PNG.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Desktop.Services;
using FenleZa.LabEQIP.Desktop.Services.IOServices;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;

namespace FenleZa.LabEQIP.Desktop.View.Screens
{
    public abstract class ScreenBase : UserControl, IDisposable
    {
        public bool CanClose
        {
            // The direct cast throws when the data context is not a ScreenViewModelBase.
            get { return ((ScreenViewModelBase)DataContext).CanClose; }
        }

        protected ScreenBase(object dataContext)
        {
            DataContext = dataContext;
        }

        public virtual void Dispose()
        {
            var disposable = DataContext as IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }

        public BitmapFrame CurrentView
        {
            get
            {
                // A new screenshot is taken on every read, so each export shows the screen as it
                // looks at that moment.
                var thumbnailService = SimpleIoc.Default.GetInstance<IThumbnailService>();
                return BitmapFrame.Create(thumbnailService.GetScreenshot(this));
            }
        }
        
       
        public void ExportToJpgEventHandler(object sender, RoutedEventArgs e)
        {
            SimpleIoc.Default.GetInstance<IBitmapExport>().ExportToJpeg(CurrentView);
        }

        public void ExportToPngEventHandler(object sender, RoutedEventArgs e)
        {
            SimpleIoc.Default.GetInstance<IBitmapExport>().ExportToPng(CurrentView);
        }
    }
}
