using System.Windows;
using System.Windows.Controls;
namespace FenleZa.LabEQIP.Desktop.View.Windows
{
    /// <summary>
    /// Interaction logic for SimpleWindow.xaml
    /// </summary>
    public partial class SimpleWindow : Window
    {
        /// <summary>
        /// A blank window with an empty grid and no behaviour of its own.
        /// </summary>
        public SimpleWindow()
        {
            InitializeComponent();
        }
    }
}
