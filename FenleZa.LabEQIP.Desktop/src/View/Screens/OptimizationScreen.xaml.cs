/*
 * Optimization screen whose close handler closes the window that hosts it.
 */
using System.Windows;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;

namespace FenleZa.LabEQIP.Desktop.View.Screens
{
    [ScreenDataContext(typeof(OptimizationScreenViewModel))]
    public partial class OptimizationScreen : ScreenBase
    {
        public OptimizationScreen(object dataContext) : base(dataContext)
        {
            InitializeComponent();
        }

        private void CloseOnClick(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            // GetWindow returns null when the control is not inside a window, so the click then
            // does nothing.
            if (window != null)
                window.Close();
        }
    }
}
