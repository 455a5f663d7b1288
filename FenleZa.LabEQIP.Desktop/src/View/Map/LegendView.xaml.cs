using System.Windows;
using System.Windows.Controls;

namespace FenleZa.LabEQIP.Desktop.View.Map
{
    /// <summary>
    /// Interaction logic for LegendView.xaml
    /// </summary>
    public partial class LegendView : UserControl
    {
        /// <summary>
        /// Map legend view. All its content is defined in XAML.
        /// </summary>
        public LegendView()
        {
            InitializeComponent();
        }
    }
}
