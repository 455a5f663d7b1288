/*
 * Marks an edit-screen column as a date picker; it adds no members of its own.
 */
namespace FenleZa.LabEQIP.Desktop.ViewModel.ScreenViewModels.EditScreen
{
    public class EditScreenDatePickerColumn : EditScreenColumn
    {
    }
}
