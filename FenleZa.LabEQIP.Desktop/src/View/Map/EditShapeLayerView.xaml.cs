using System.Windows.Controls;

namespace FenleZa.LabEQIP.Desktop.View.Map
{
    /// <summary>
    /// Interaction logic for EditShapeLayerView.xaml
    /// </summary>
    public partial class EditShapeLayerView : UserControl
    {
        /// <summary>
        /// View for editing a shape layer. All its content is in XAML.
        /// </summary>
        public EditShapeLayerView()
        {
            InitializeComponent();
        }
    }
}
