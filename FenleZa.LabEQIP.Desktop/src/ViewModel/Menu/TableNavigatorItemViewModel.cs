using System.Collections.ObjectModel;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Menu
{
    /// <summary>
    /// Represents tables navigations in the left panel
    /// </summary>
    public class TableNavigatorItemViewModel : MenuItemViewModel
    {
        /// <summary>
        /// Tables can contains groups, for example table 'Player' is group and can contains subgroup Player1, Player2,Player 3 etc,
        /// they will include players grouped by some criteria.
        /// </summary>
        public ObservableCollection<TableNavigatorItemViewModel> Children { get; set; }
    }
}
