/*
 * Top navigation bar; its code only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace FenleZa.LabEQIP.Desktop.View.MainWindow
{
    public partial class TopNavigationBarView : UserControl
    {
        public TopNavigationBarView()
        {
            this.InitializeComponent();
        }
    }
}
