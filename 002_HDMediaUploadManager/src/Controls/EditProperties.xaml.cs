using System.Windows;
using System.Windows.Controls;

namespace HD_Media_Upload_Manager.Controls
{
    public partial class EditProperties : ChildWindow
    {
        /// <summary>
        /// The spinner counts display orders from 0 to 100 in steps of 1; the caller reads the
        /// fields from its own OK handler.
        /// </summary>
        public EditProperties(string fileName, string filePath, bool thumbnailsOnly)
        {
            InitializeComponent();
            edtFileName.Text = fileName;
            txtFilePath.Text = filePath;
            chkThumbsOnly.IsChecked = thumbnailsOnly;
            PositionSpinner.SpinnerValMin = 0;
            PositionSpinner.SpinnerValMax = 100;
            PositionSpinner.SpinnerFactor = 1;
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
