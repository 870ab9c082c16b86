/*
 * Plain child dialog whose OK and Cancel buttons close it by setting DialogResult to true or
 * false. It holds no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace HD_Media_Upload_Manager.Controls
{
    public partial class GetString : ChildWindow
    {
        public GetString()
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
