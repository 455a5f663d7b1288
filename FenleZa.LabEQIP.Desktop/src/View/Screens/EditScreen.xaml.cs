/*
 * Edit screen for the open generic edit view model type; its layout is defined entirely in XAML.
 */
using System.Windows;
using FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels.EditScreen;

namespace FenleZa.LabEQIP.Desktop.View.Screens
{
    [ScreenDataContext(typeof(EditScreenViewModel<,>))]
    public partial class EditScreen : ScreenBase
    {
        public EditScreen(object dataContext) : base(dataContext)
        {
            InitializeComponent();
        }
    }
}
