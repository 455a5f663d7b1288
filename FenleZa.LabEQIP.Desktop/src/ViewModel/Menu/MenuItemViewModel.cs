using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight;

namespace FenleZa.LabEQIP.Desktop.ViewModel.Menu
{
    /// <summary>
    /// This is view model for view which is being called from center section of main windows
    /// </summary>
    public class MenuItemViewModel : ViewModelBase
    {
        /// <summary>
        /// To help developers indentify object being bind to
        /// </summary>
        public string Name { get; set; }
 
        /// <summary>
        /// A Command <code>System.Windows.Input.ICommand</code> is any object that exposes a meaningful method (for example, Open or Save), 
        /// and implements the <code>System.Windows.Input.ICommand</code> interface.
        /// </summary>
        public ICommand Command { get; set; }

        /// <summary>
        /// Parameter that will be passed to command when it's executed ( command is the same as <code>System.Windows.Input.ICommand</code> )
        /// </summary>
        public object CommandParameter { get; set; }

        /// <summary>
        /// Brush for text
        /// </summary>
        public SolidColorBrush TitleBrush { get; set; } = new SolidColorBrush(Colors.Black);        
    }
}
