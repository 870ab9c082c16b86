/*
 * A thumbnail tile that shows an image read from an isolated-storage stream. Hovering plays the
 * Mouseenter and Mouseleave storyboards. A selected tile keeps its highlighted look because the
 * hover handlers skip it. A left click asks the object in clip, through dynamic binding, to select
 * this tile by its Name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;

namespace HD_Media_Upload_Manager.Controls
{
    public partial class ImageView : UserControl
    {
        bool isselected = false;
        public bool isSelected
        {
            get { return isselected; }
            set
            {
                // Returning on an unchanged value keeps the storyboard from replaying.
                if (isselected == value) return;
                isselected = value;
                if (!isselected)
                    Mouseleave.Begin();
                else
                    Mouseenter.Begin();
            }
        }
        /// <summary>
        /// Must be set before the first click to an object with a SetSelected(string) method, or
        /// the dynamic call fails at run time.
        /// </summary>
        public object clip;
        // Constructor
        public ImageView()
        {
            InitializeComponent();
            MouseEnter += (e, ar) => { if (!isSelected) Mouseenter.Begin(); };
            MouseLeave += (e, ar) => { if (!isSelected) Mouseleave.Begin(); };
            MouseLeftButtonDown += ImageView_MouseLeftButtonDown;
        }

        IsolatedStorageFileStream imagestream;
        public void SetSource(IsolatedStorageFileStream stream)
        {
            imagestream = stream;
            BitmapImage bi = new BitmapImage();
            // The bitmap is decoded from the stream here, and the stream is also kept in
            // imagestream.
            bi.SetSource(imagestream);
            imgThumbnail.Source = bi;
        }

        void ImageView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((dynamic)clip).SetSelected(this.Name);
        }
        public void SetToolTip(string tip)
        {
            ToolTipService.SetToolTip(imgThumbnail, tip);
        }
    }
}
