/*
 * Settings screen whose close handler closes the window that contains it. It does nothing if the
 * screen is not hosted in a window.
 */
using System.Windows;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;

namespace FenleZa.LabEQIP.Desktop.View.Screens
{
    [ScreenDataContext(typeof(SettingsScreenViewModel))]
    public partial class SettingsScreen : ScreenBase
    {
        public SettingsScreen(object dataContext) : base(dataContext) 
        {
            InitializeComponent();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            if(window!=null)
              window.Close();
        }
    }
}
