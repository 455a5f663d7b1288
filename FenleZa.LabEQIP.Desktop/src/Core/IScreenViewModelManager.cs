/*
 * Keeps an observable collection of screen view models and creates new ones by type, optionally
 * with a title, passing the params array to the view model's constructor.
 */
using System;
using System.Collections.ObjectModel;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;

namespace FenleZa.LabEQIP.Desktop.Core
{
    public interface IScreenViewModelManager
    {
        /// <summary>
        /// The int argument's meaning is set by implementations.
        /// </summary>
        event Action<int> ScreenViewModelCreated;
	    ObservableCollection<ScreenViewModelBase> ScreenViewModels { get; }
	    void CreateViewModel<TViewModel>(params object[] viewModelConstructorParams) where TViewModel : ScreenViewModelBase;
	    void CreateViewModel<TViewModel>(string title, params object[] viewModelConstructorParams) where TViewModel : ScreenViewModelBase;
    }
}
