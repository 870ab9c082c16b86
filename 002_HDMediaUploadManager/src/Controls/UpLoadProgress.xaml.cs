/*
 * A progress window with one FileUploadIndicator row per file in stackFiles. Per-file methods find
 * rows by comparing FileName with the given name, so they update every row with that name and do
 * nothing when none matches. Spin2 and Buffering2 form a second spinner that is not tied to a
 * file. SetMessage keeps a running log with the newest line first, and ShowClose reveals the OK
 * button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace HD_Media_Upload_Manager.Controls
{
    public partial class UpLoadProgress : ChildWindow
    {
        public UpLoadProgress()
        {
            InitializeComponent();
        }

        public void SetIndicatorPercent(string name, double percent)
        {
            // The foreach casts each child, so stackFiles may hold only FileUploadIndicator
            // controls or an InvalidCastException is thrown.
            foreach (FileUploadIndicator indicator in this.stackFiles.Children)
            {
                if (indicator.FileName.Equals(name))
                    indicator.UpdateProgress(percent);
            }
        }
        public void SetIndicatorMessage(string name, string message)
        {
            foreach (FileUploadIndicator indicator in this.stackFiles.Children)
            {
                if (indicator.FileName.Equals(name))
                    indicator.SetMessage(message);
            }
        }
        public void AddIndicator(string name)
        {
            FileUploadIndicator f = new FileUploadIndicator(name);
            this.stackFiles.Children.Add(f);
            // The panel grows by 50 for each row, so three files make it 150 taller than its
            // start.
            this.stackFiles.Height += 50;
        }
        public void TurnOnSpinner(string name)
        {
            foreach (FileUploadIndicator indicator in this.stackFiles.Children)
            {
                if (indicator.FileName.Equals(name))
                    indicator.SpinBegin();
            }
        }
        public void TurnOffSpinner(string name)
        {
            foreach (FileUploadIndicator indicator in this.stackFiles.Children)
            {
                if (indicator.FileName.Equals(name))
                    indicator.SpinStop();
            }
        }
        public void TurnOnSpinner2()
        {
            this.Spin2.Begin();
            this.Buffering2.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Passing true also shows txtUploadMessage after the spinner is hidden.
        /// </summary>
        public void TurnOffSpinner2(bool issharepoint)
        {
            this.Buffering2.Visibility = Visibility.Collapsed;
            this.Spin2.Stop();
            if (issharepoint)
                this.txtUploadMessage.Visibility = Visibility.Visible;
        }

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}
        public void SetMessage(string message)
        {
            // Prepends the new message, so "A" followed by "B" reads "B\nA".
            txtMessaging.Text = message + "\n" + txtMessaging.Text;
        }
        public void ShowClose()
        {
            OKButton.Visibility = Visibility.Visible;
        }
    }
}
