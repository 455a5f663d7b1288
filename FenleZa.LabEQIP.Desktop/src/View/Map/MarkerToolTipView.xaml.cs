using System.Windows.Controls;

namespace FenleZa.LabEQIP.Desktop.View.Map
{
    /// <summary>
    /// Interaction logic for MarkerToolTipView.xaml
    /// </summary>
    public partial class MarkerToolTipView : UserControl
    {
        /// <summary>
        /// Shows the hovered marker's metadata dictionary, which is set as its DataContext.
        /// </summary>
        public MarkerToolTipView()
        {
            InitializeComponent();
        }
    }
}
