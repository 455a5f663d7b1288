/*
 * Code-behind for a map-layer editing user control; the constructor just loads its XAML markup,
 * which declares all of its content.
 */
using System.Windows.Controls;

namespace FenleZa.LabEQIP.Desktop.View.Map
{
    /// <summary>
    /// Interaction logic for EditCurrentNetworkMapLayerView.xaml
    /// </summary>
    public partial class EditCurrentNetworkMapLayerView : UserControl
    {
        public EditCurrentNetworkMapLayerView()
        {
            InitializeComponent();
        }
    }
}
