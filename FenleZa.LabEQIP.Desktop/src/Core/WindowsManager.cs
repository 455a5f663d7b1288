using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using FenleZa.LabEQIP.Desktop.View.Screens;
using FenleZa.LabEQIP.Desktop.View.Windows;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;

namespace FenleZa.LabEQIP.Desktop.Core
{
    /// <summary>
    /// Creates one screen per view model, found through the screen's ScreenDataContext attribute,
    /// and hosts screens in their own windows on request.
    /// </summary>
    public class WindowsManager : IWindowsManager
    {
        public WindowsManager()
        {
            Screens = new ObservableCollection<ScreenBase>();
        }

        public ObservableCollection<ScreenBase> Screens { get; private set; }

        /// <summary>
        /// Returns the cached screen of the view model, creating it on the first request. A null
        /// view model has no screen.
        /// </summary>
        public ScreenBase GetScreen(object screenViewModel)
        {
            if (screenViewModel == null)
                return null;

            ScreenBase screen = Screens.FirstOrDefault(s => ReferenceEquals(s.DataContext, screenViewModel));
            if (screen == null)
            {
                screen = (ScreenBase)Activator.CreateInstance(GetScreenType(screenViewModel.GetType()), screenViewModel);
                Screens.Add(screen);
            }
            return screen;
        }

        /// <summary>
        /// Drops the view model's screen from the cache and disposes it, which also disposes the
        /// view model. Does nothing when the view model has no screen.
        /// </summary>
        public void Remove(object screenViewModel)
        {
            ScreenBase screen = Screens.FirstOrDefault(s => ReferenceEquals(s.DataContext, screenViewModel));
            if (screen == null)
                return;

            Screens.Remove(screen);
            screen.Dispose();
        }

        /// <summary>
        /// Returns the dialog result for a view model that asks for a dialog, and null after
        /// showing any other screen without waiting. The first window shown becomes the
        /// application's main window.
        /// </summary>
        public bool? ShowScreen<TScreenViewModel>(params object[] viewModelConstructorParams)
            where TScreenViewModel : ScreenViewModelBase
        {
            var viewModel = (ScreenViewModelBase)Activator.CreateInstance(typeof(TScreenViewModel), viewModelConstructorParams);
            ScreenBase screen = GetScreen(viewModel);

            var window = new SimpleWindow
            {
                Title = viewModel.Title,
                MinHeight = viewModel.MinHeight,
                MinWidth = viewModel.MinWidth,
                MaxHeight = viewModel.MaxHeight,
                MaxWidth = viewModel.MaxWidth,
                ResizeMode = viewModel.CanResize ? ResizeMode.CanResize : ResizeMode.NoResize,
                WindowState = viewModel.IsMaximized ? WindowState.Maximized : WindowState.Normal,
                Content = screen
            };
            // A window sized to its content takes no fixed width or height.
            if (viewModel.SizeToContent)
            {
                window.SizeToContent = SizeToContent.WidthAndHeight;
            }
            else
            {
                window.Height = viewModel.Height;
                window.Width = viewModel.Width;
            }

            // WPF makes the first window created the main window; later windows belong to the
            // window the user works in.
            if (Application.Current.MainWindow == null || Application.Current.MainWindow == window)
            {
                Application.Current.MainWindow = window;
            }
            else
            {
                window.Owner = UIHelper.GetActiveWindow();
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            window.Closing += (sender, e) => e.Cancel = !screen.CanClose;
            window.Closed += (sender, e) => Remove(viewModel);

            if (viewModel.ShowDialog)
                return window.ShowDialog();

            window.Show();
            return null;
        }

        /// <summary>
        /// A screen names either the exact view model type or, for generic view models, their
        /// generic type definition.
        /// </summary>
        private static Type GetScreenType(Type viewModelType)
        {
            Type screenType = typeof(ScreenBase).Assembly.GetTypes().FirstOrDefault(t =>
            {
                if (t.IsAbstract || !typeof(ScreenBase).IsAssignableFrom(t))
                    return false;
                var attribute = (ScreenDataContextAttribute)Attribute.GetCustomAttribute(t, typeof(ScreenDataContextAttribute));
                return attribute != null
                    && (attribute.DataContextType == viewModelType
                        || (viewModelType.IsGenericType && attribute.DataContextType == viewModelType.GetGenericTypeDefinition()));
            });
            if (screenType == null)
                throw new Exception(String.Format("Screen for view model {0} cannot be found.", viewModelType));
            return screenType;
        }
    }
}
