/*
 * Code-behind for a WPF user control; its content is defined in XAML and loaded by
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace FenleZa.LabEQIP.Desktop.View.Map
{
    /// <summary>
    /// Interaction logic for EditEquipmentUtilizationLayerView.xaml
    /// </summary>
    public partial class EditEquipmentUtilizationLayerView : UserControl
    {
        public EditEquipmentUtilizationLayerView()
        {
            InitializeComponent();
        }
    }
}
