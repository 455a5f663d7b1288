/*
 * Main screen that listens for its view model's ScreenClosed event. It removes each closed
 * screen's view model from the window manager taken from the container.
 */
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;

namespace FenleZa.LabEQIP.Desktop.View.Screens
{
    [ScreenDataContext(typeof(MainScreenViewModel))]
    public partial class MainScreen : ScreenBase
    {
        private readonly IWindowsManager _windowsManager;

        public MainScreen(object dataContext) : base(dataContext)
        {
            InitializeComponent();
            // The manager is stored before the handler is subscribed, because OnScreenClosed
            // depends on it.
            _windowsManager = SimpleIoc.Default.GetInstance<IWindowsManager>();
            ((MainScreenViewModel)DataContext).ScreenClosed += OnScreenClosed;
        }

        private void OnScreenClosed(ScreenViewModelBase viewModel)
        {
            _windowsManager.Remove(viewModel);
        }
    }
}
