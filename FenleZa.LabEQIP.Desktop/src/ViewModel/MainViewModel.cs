/*
 * Main view model with no state or commands beyond ViewModelBase.
 */
using GalaSoft.MvvmLight;

namespace FenleZa.LabEQIP.Desktop.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {
        }
    }
}
