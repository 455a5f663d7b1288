/*
 * Code-behind for a user control whose constructor only loads its XAML markup, where all of its
 * content is declared.
 */
using System.Windows.Controls;

namespace FenleZa.LabEQIP.Desktop.View.Controls
{
    /// <summary>
    /// Interaction logic for NetworksDifferenceView.xaml
    /// </summary>
    public partial class NetworksDifferenceView : UserControl
    {
        public NetworksDifferenceView()
        {
            InitializeComponent();
        }
    }
}
