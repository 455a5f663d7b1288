/*
 * Adds to an edit-screen column the list a combo box shows, plus its value and display paths.
 */
namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels.EditScreen
{
    public class EditScreenComboBoxColumn : EditScreenColumn
    {
        public object ItemsSource { get; set; }

        public string ValuePath { get; set; }

        public string DisplayMemberPath { get; set; }
    }
}
