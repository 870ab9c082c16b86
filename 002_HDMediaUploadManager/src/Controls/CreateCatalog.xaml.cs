/*
 * A child dialog for a new catalog. When the SharePoint Online flag is set, the create-only box is
 * forced on and locked. Unchecking the box enables the description field, while checking it leaves
 * that field as it is.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace HD_Media_Upload_Manager.Controls
{
    public partial class CreateCatalog : ChildWindow
    {
        private bool isSharePointOnline;
        public CreateCatalog(bool issharepointonline)
        {
            InitializeComponent();
            this.isSharePointOnline = issharepointonline;
            if (this.isSharePointOnline)
            {
                this.chkCreateOnly.IsChecked = true;
                this.chkCreateOnly.IsEnabled = false;
            }
            // The handlers are attached after the forced check, so that check does not run
            // chkCreateOnly_Checked.
            this.chkCreateOnly.Checked += new RoutedEventHandler(chkCreateOnly_Checked);
            this.chkCreateOnly.Unchecked += new RoutedEventHandler(chkCreateOnly_Unchecked);
        }

        void chkCreateOnly_Unchecked(object sender, RoutedEventArgs e)
        {
            this.edtCatalogDesc.IsEnabled = true;
        }

        /// <summary>
        /// Checking the box does not disable edtCatalogDesc again once unchecking has enabled it.
        /// </summary>
        void chkCreateOnly_Checked(object sender, RoutedEventArgs e)
        {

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
