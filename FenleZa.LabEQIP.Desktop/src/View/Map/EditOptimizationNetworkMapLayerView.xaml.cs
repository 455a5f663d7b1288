/*
 * Code-behind for a WPF user control; its content is defined in XAML and loaded by
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace FenleZa.LabEQIP.Desktop.View.Map
{
    /// <summary>
    /// Interaction logic for EditOptimizationNetworkMapLayerView.xaml  
    /// </summary>
    public partial class EditOptimizationNetworkMapLayerView : UserControl
    {
        public EditOptimizationNetworkMapLayerView()
        {
            InitializeComponent();
        }
    }
}
