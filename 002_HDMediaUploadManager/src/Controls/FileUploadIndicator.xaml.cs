/*
 * Shows the upload status of one file: its name, a "Ready..." message and a pulsing animation at
 * creation. Callers then drive the percentage text, the sliding progress bar and the buffering
 * spinner.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace HD_Media_Upload_Manager.Controls
{
    public partial class FileUploadIndicator : UserControl
    {
       public string FileName = string.Empty;

        public FileUploadIndicator(string name)
        {
            InitializeComponent();
            FileName = name;
            txtFileName.Text = FileName;
            txtProgress.Text = "Ready...";
            PulseProgress.Begin();
            
        }
        public void SpinBegin()
        {
            Spin.Begin();
            Buffering.Visibility = Visibility.Visible;
        }
        public void SpinStop()
        {
            Buffering.Visibility = Visibility.Collapsed;
            Spin.Stop();
        }
        public void SetMessage(string message)
        {
            txtProgress.Text = message.ToString();
        }
        public void UpdateProgress(double percent)
        {
           // At 100 percent or more the pulse stops and the text changes to "Response...". Below
           // that the text shows the whole-number percent.
           if (percent >= 100)
            {  PulseProgress.Stop();
               txtProgress.Text = "Response...";
            }
           else
            txtProgress.Text = ((int)percent).ToString() + " %";
            // The bar slides from -400 at 0 percent to 0 at 100 percent. At 25 percent it sits at
            // -300.
            Canvas.SetLeft(recProgress, (-400 + percent * 4)); //400 is the width of the recProgress...
        }
     }
}
