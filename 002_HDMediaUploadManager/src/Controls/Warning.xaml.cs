/*
 * Modal message window that shows the text passed to its constructor. OK sets DialogResult to
 * true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace HD_Media_Upload_Manager.Controls
{
    public partial class Warning : ChildWindow
    {
        public Warning(string message)
        {
            InitializeComponent();
            txtWarning.Text = message.ToString();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
