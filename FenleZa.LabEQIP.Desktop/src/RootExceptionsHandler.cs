/*
 * Catches unhandled exceptions from both the UI dispatcher and the AppDomain, logs each one as
 * fatal and shows a generic error box. Creating the handler subscribes it, and the constructor
 * needs Application.Current to exist.
 */
using NLog;
using System;
using System.Windows;
using System.Windows.Threading;

namespace FenleZa.LabEQIP.Desktop
{
    class RootExceptionsHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public RootExceptionsHandler()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Application.Current.DispatcherUnhandledException += OnDispatcherUnhandledException;
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            HandleException(e.Exception);
            // Marking the exception handled lets the application keep running after the dialog.
            e.Handled = true;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is not always an Exception, so the cast can yield null. This event
            // cannot stop the process from terminating.
            HandleException(e.ExceptionObject as Exception);
        }

        private void HandleException(Exception exception)
        {
            // Failures while logging or showing the dialog are caught, so the handler itself never
            // throws.
            try
            {
                Logger.Fatal(exception, "Unhandled exception");
                MessageBox.Show(Common.StringResources.UnhandledException);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error during unhandled exception dialog show");
            }
        }
    }
}
