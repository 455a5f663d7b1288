using System.Windows.Controls;

namespace FenleZa.LabEQIP.Desktop.View.Map
{
    /// <summary>
    /// Interaction logic for EditSiteLayerView.xaml
    /// </summary>
    public partial class EditSiteLayerView : UserControl
    {
        /// <summary>
        /// Editing view for a site map layer; all its logic lives in XAML.
        /// </summary>
        public EditSiteLayerView()
        {
            InitializeComponent();
        }
    }
}
