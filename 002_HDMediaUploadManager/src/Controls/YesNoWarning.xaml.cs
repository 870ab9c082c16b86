/*
 * Shows a message in a child window and reports the answer through DialogResult: Yes sets it true
 * and No sets it false, which closes the window.
 */
using System.Windows;
using System.Windows.Controls;

namespace HD_Media_Upload_Manager.Controls
{
    public partial class YesNoWarning : ChildWindow
    {
        public YesNoWarning(string message)
        {
            InitializeComponent();
            // A null message throws here, because ToString is called on it.
            txtWarning.Text = message.ToString();
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
