using FenleZa.LabEQIP.Desktop.Core;
using System.Windows;

namespace FenleZa.LabEQIP.Desktop
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private Bootstrapper _bootstrapper;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Closing the main window ends the application, even if other windows are open.
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            // A second copy stops before the Bootstrapper touches the database or shows a window.
            if (!AppSingleton.IsSingle)
            {
                Current.Shutdown();
                return;
            }
            _bootstrapper = new Bootstrapper();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            if (_bootstrapper != null) _bootstrapper.Dispose();
            // The mutex is released last, after the exit has been logged.
            AppSingleton.DisposeMutex();
        }
    }
}
