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
            _bootstrapper = new Bootstrapper();
            // This is checked after the Bootstrapper has already run.
            if (!AppSingleton.IsSingle)
            {
                Current.Shutdown();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            _bootstrapper.Dispose();
            // The mutex is released last, after the exit has been logged.
            AppSingleton.DisposeMutex();
        }
    }
}
