/*
 * Update-column dialog screen that focuses its first input control when loaded and accepts the
 * dialog when OK is clicked.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FenleZa.LabEQIP.Desktop.Core;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;

namespace FenleZa.LabEQIP.Desktop.View.Screens
{
    [ScreenDataContext(typeof(UpdateColumnScreenViewModel<,>))]
    public partial class UpdateColumnScreen : ScreenBase
    {
        public UpdateColumnScreen(object dataContext) : base(dataContext)
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // The first Control under the content area gets focus. A TextBox also has its text
            // selected, so typing replaces it.
            var control = ContentControl.FindChildren<Control>().FirstOrDefault();
            if (control != null)
            {
                if (control is TextBox) ((TextBox)control).SelectAll();
                control.Focus();
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // WPF closes the window when DialogResult is set, which requires the window to have
            // been opened with ShowDialog.
            this.FindVisualParent<Window>().DialogResult = true;
        }
    }
}
