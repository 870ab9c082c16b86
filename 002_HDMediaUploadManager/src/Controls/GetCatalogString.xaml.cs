/*
 * Plain child dialog: setting DialogResult closes it, true from OK and false from Cancel. It has
 * no logic beyond InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace HD_Media_Upload_Manager.Controls
{
    public partial class GetCatalogString : ChildWindow
    {
        public GetCatalogString()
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
