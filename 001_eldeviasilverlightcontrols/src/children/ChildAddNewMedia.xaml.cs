/*
 * A child dialog whose OK and Cancel buttons close it by setting DialogResult to true or false,
 * which the opener reads after it closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace eldevia.silverlight.controls.children
{
    public partial class ChildAddNewMedia : ChildWindow
    {
        public ChildAddNewMedia()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
