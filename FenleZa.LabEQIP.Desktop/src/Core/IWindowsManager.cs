/*
 * Maps screen view models to their ScreenBase views, which are kept in the observable Screens
 * collection. ViewModelToViewConverter relies on GetScreen for this lookup.
 */
using System.Collections.ObjectModel;
using FenleZa.LabEQIP.Desktop.View.Screens;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;

namespace FenleZa.LabEQIP.Desktop.Core
{
    public interface IWindowsManager
    {
	    ObservableCollection<ScreenBase> Screens { get; }
	    ScreenBase GetScreen(object screenViewModel);
	    void Remove(object screenViewModel);
	    /// <summary>
	    /// Creates a view model of the given type and returns a nullable bool result, in the style
	    /// of a WPF dialog.
	    /// </summary>
	    bool? ShowScreen<TScreenViewModel>(params object[] viewModelConstructorParams)
			where TScreenViewModel : ScreenViewModelBase;
    }
}
