/*
 * Keeps one observable list of screen view models and opens screens by view model type. Each
 * request looks for an existing instance, first by type alone and optionally by type and title. If
 * none matches, it builds one by reflection. Either way it initializes the instance and raises
 * ScreenViewModelCreated with its index in the list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels;

namespace FenleZa.LabEQIP.Desktop.Core
{
    public class ScreenViewModelManager : IScreenViewModelManager
    {
        public ScreenViewModelManager()
        {
            ScreenViewModels = new ObservableCollection<ScreenViewModelBase>();
        }

        public event Action<int> ScreenViewModelCreated;

        public ObservableCollection<ScreenViewModelBase> ScreenViewModels { get; private set; }

        public void CreateViewModel<TViewModel>(params object[] viewModelConstructorParams)
            where TViewModel : ScreenViewModelBase
        {
            Type viewModelType = typeof(TViewModel);
            // The match is on exact runtime type, so at most one screen of each type is reused;
            // any later instance of that type is never returned by this overload.
            ScreenViewModelBase viewModel = ScreenViewModels.FirstOrDefault(s => s != null && s.GetType() == viewModelType);
            InitializeViewModel<TViewModel>(viewModel, viewModelConstructorParams);
        }

        public void CreateViewModel<TViewModel>(string title, params object[] viewModelConstructorParams)
            where TViewModel : ScreenViewModelBase
        {
            Type viewModelType = typeof(TViewModel);
            // Adding the title to the match lets several screens of one type live side by side,
            // one per title.
            ScreenViewModelBase viewModel = ScreenViewModels.FirstOrDefault(s => s != null && s.GetType() == viewModelType && s.Title == title);
            InitializeViewModel<TViewModel>(viewModel, viewModelConstructorParams);
        }

        private void InitializeViewModel<TViewModel>(ScreenViewModelBase vm, params object[] viewModelConstructorParams)
        {
            if (vm == null)
            {
                // The same parameters go both to the constructor and to Initialize, so TViewModel
                // needs a constructor matching them; if it has none, Activator throws.
                vm = (ScreenViewModelBase)Activator.CreateInstance(typeof(TViewModel), viewModelConstructorParams);
                ScreenViewModels.Add(vm);
            }
            if (vm == null)
                throw new Exception(String.Format("View model {0} cannot be found.", typeof(TViewModel)));
            // Initialize also runs on a reused instance, so reopening a screen passes it the new
            // parameters.
            vm.Initialize(viewModelConstructorParams);
            // Subscribers get the position in ScreenViewModels, which is the same for a reused
            // instance and the last index for a new one.
            int vmIndex = ScreenViewModels.IndexOf(vm);
            if (ScreenViewModelCreated != null)
                ScreenViewModelCreated(vmIndex);
        }
    }
}
