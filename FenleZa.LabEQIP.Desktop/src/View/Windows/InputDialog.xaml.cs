/*
 * Modal prompt that asks one question and returns the typed text through Answer. Pressing OK
 * rejects a blank answer or the Untitled placeholder.
 */
using FenleZa.LabEQIP.Common;
using System.Windows;
using System.Windows.Controls;
namespace FenleZa.LabEQIP.Desktop.View.Windows
{
    /// <summary>
    /// Interaction logic for InputDialog.xaml
    /// </summary>
    public partial class InputDialog : Window
    {
        readonly string _oldText;
        public InputDialog(string title, string question, string defaultAnswer = "")
        {
            InitializeComponent();
            LblQuestion.Content = question;
            TxtAnswer.Text = defaultAnswer;
            // Pre-selecting the default answer means the user's typing replaces it.
            TxtAnswer.SelectAll();
            TxtAnswer.Focus();
            Title = title;
            _oldText = defaultAnswer;

        }

        /// <summary>
        /// Setting DialogResult closes a dialog opened with ShowDialog; false is returned for
        /// whitespace-only text or the Untitled placeholder, so the caller treats those as
        /// cancelled.
        /// </summary>
        private void BtnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(TxtAnswer.Text) || TxtAnswer.Text == StringResources.Untitled)
                DialogResult = false;
            else
                DialogResult = true;
        }

        public string Answer
        {
            // Reads the text box directly, so it returns whatever the box holds, including
            // rejected text.
            get { return TxtAnswer.Text; }
        }
    }
}
