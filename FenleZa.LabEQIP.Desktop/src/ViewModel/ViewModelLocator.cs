using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;
using FenleZa.LabEQIP.Desktop.ViewModel;

namespace FenleZa.LabEQIP.Desktop.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {            
            // Must run before Main is read, because Main resolves through ServiceLocator.Current.
            // SimpleIoc returns the same registered instance on each call, so every binding shares
            // one MainViewModel.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<MainViewModel>();
        }

        /// <summary>
        /// Gets the Main property.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
