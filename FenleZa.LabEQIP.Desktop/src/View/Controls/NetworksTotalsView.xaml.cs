/*
 * Code-behind for a user control that does nothing beyond loading its XAML-defined content in the
 * constructor.
 */
using System.Windows.Controls;

namespace FenleZa.LabEQIP.Desktop.View.Controls
{
    /// <summary>
    /// Interaction logic for NetworksTotalsView.xaml
    /// </summary>
    public partial class NetworksTotalsView : UserControl
    {
        public NetworksTotalsView()
        {
            InitializeComponent();
        }
    }
}
