/*
 * Shows one video clip as a selectable tile with its shortened name and path, holds the clip's
 * upload metadata, and owns nine thumbnail slots. Clicking the tile passes its name to the page;
 * when the page sets isSelected to true, the tile plays its highlight animation and hands itself
 * back through SetMediaElement. The properties dialog fills the metadata, and isSet records
 * whether the required fields are present. The snapshot button renders the page's player video
 * window into a scaled bitmap and encodes it as JPEG with EncodeJpeg. It passes the stream to the
 * page for isolated storage and shows the bitmap in every selected slot.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using eldevia.silverlight.controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using FluxJpeg.Core;
using FluxJpeg.Core.Decoder;
using FluxJpeg.Core.Encoder;


namespace HD_Media_Upload_Manager.Controls
{
    public partial class ClipView : UserControl
    {
        private MainPage Page; //to pass button click funcitons to main page

        private bool isselected;
        /// <summary>
        /// Assigning the current value returns early, so the animations don't restart. False plays
        /// Mouseleave. True plays Mouseenter and calls SetMediaElement, so the page receives this
        /// clip each time it becomes selected.
        /// </summary>
        public bool isSelected
        {
            get { return isselected; }
            set
            {
                if (isselected == value) return;
                isselected = value;
                if (isselected == false)
                    Mouseleave.Begin();
                else
                {
                    Mouseenter.Begin();
                    SetMediaElement();
                }
            }
        }
        
        public string ClipViewName;

        private EditProperties edit; //editing clipmata data for file upload to media library service
        /// <summary>
        /// Set only by OKButton_Click: true when the edited file name and title are non-empty and
        /// the display order is above zero.
        /// </summary>
        private bool isSet;//flag to indicate if file upload possible.. all required clipmeta data is present
       
        private string NewFileName; // temp name to save in isolated store
        public string Title; //title of file being uploaded
        public string KeyWords; // clipmeta data - keywords
        public string Comments; // clipmeta data - comments
        public short DisplayOrder; //clipmeta data - singlechoicefield called display order
        public bool ThumbnailsOnly;

        private List<ImageView> imagelist;//to get images associated with this clip for screenshots
        private WriteableBitmap wb; //used for creating screenshot
        /// <summary>
        /// Stream supplied by the page. btnDelete_Click closes it before asking the page to delete
        /// the clip.
        /// </summary>
        public IsolatedStorageFileStream isfCurrentVideo;
        

        public ClipView(MainPage page, string name, IsolatedStorageFileStream stream)
        {
            ThumbnailsOnly = false;
            isselected = false;
            isSet = false;
            Title = string.Empty;
            KeyWords = string.Empty;
            Comments = string.Empty;
            DisplayOrder = 0;
            imagelist = new List<ImageView>();
            InitializeComponent();
            Page = page;
            ClipViewName = name;
            this.isfCurrentVideo = stream;

            // A page with isSharePointOnline set starts the clip in thumbnails-only mode, which
            // also stops the missing-field warning after editing.
            if (page.isSharePointOnline == true)
                ThumbnailsOnly = true;

            // Names over 40 characters keep only their last 40, prefixed with "...". A
            // 50-character name shows "..." followed by characters 10 to 49.
            if (ClipViewName.Length > 40)
                txtFileName.Text = "..." + ClipViewName.Substring(ClipViewName.Length - 40, 40);
            else
                txtFileName.Text = ClipViewName.ToString();

            // The path is the page's path, a backslash, then the clip name, shortened by the same
            // 40-character rule.
            txtFilePath.Text = Page.path + "\\" + ClipViewName.ToString();
            if (txtFilePath.Text.Length > 40)
                txtFilePath.Text = "..." + txtFilePath.Text.Substring(txtFilePath.Text.Length - 40, 40);
           
            btnSnapShot.Click += new RoutedEventHandler(btnSnapShot_Click);
            btnProperties.Click += new RoutedEventHandler(btnProperties_Click);
            btnDelete.Click += new RoutedEventHandler(btnDelete_Click);
          
            // Hover animations run only while the tile is unselected, so a selected tile keeps its
            // highlight when the mouse leaves.
            MouseEnter += (e, ar) => { if (isSelected == false) Mouseenter.Begin(); };
            MouseLeave += (e, ar) => { if (isSelected == false) Mouseleave.Begin(); };
            // A click does not set isSelected itself. Selection goes through Page.SetSelected by
            // name.
            MouseLeftButtonDown += (e, ar) => { Page.SetSelected(ClipViewName); };
            AssignImages();
        }
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The stream is closed first, so the page's delete doesn't find the file still held
            // open by this tile.
            this.isfCurrentVideo.Close();
            Page.DeleteFile(this);
         }
        private void btnProperties_Click(object sender, RoutedEventArgs e)
        {
            // A new dialog is created on every click and seeded with the name, the displayed path
            // and the current ThumbnailsOnly flag.
            edit = new EditProperties(ClipViewName.ToString(),txtFilePath.Text,ThumbnailsOnly);
            edit.OKButton.Click += new RoutedEventHandler(OKButton_Click);
            edit.Show();
        }
        /// <summary>
        /// Copies every dialog field into the public metadata and replaces the path text with the
        /// title. It then recomputes isSet from the name, title and display order.
        /// </summary>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            NewFileName = edit.edtFileName.Text.ToString();
            txtFileName.Text = NewFileName.ToString();
            Title = edit.edtTitle.Text.ToString();
            KeyWords = edit.edtKeywords.Text.ToString();
            Comments = edit.edtComments.Text.ToString();
            // The spinner value is narrowed to short for the display-order field.
            DisplayOrder = (short)edit.PositionSpinner.SpinnerVal;
            txtDisplayOrder.Text = DisplayOrder.ToString();
            txtFilePath.Text = Title.ToString();
            ThumbnailsOnly = edit.chkThumbsOnly.IsChecked.Value;
            if ((NewFileName != string.Empty) && (Title != string.Empty) && (DisplayOrder > 0))
                isSet = true;
            else
            {
                isSet = false;
                // Incomplete metadata raises a warning only when the clip is not thumbnails-only.
                // isSet is cleared in both cases.
                if (ThumbnailsOnly == false)
                {
                    Controls.Warning warn = new Warning("The selected clip you just edited does not have either the FileName or Title or Display Order set.");
                    warn.Show();
                }
            }
        }
        #region "Thumbnails Support"
       public void DeSelectImages()
        {
           
            foreach (ImageView img in imagelist)
            {
                img.isSelected = false ;
            }
        }
        /// <summary>
        /// Marks only the slots whose Name equals imagename and clears all the others, so with
        /// unique names at most one slot stays selected.
        /// </summary>
        public void SetSelected(string imagename)
        {
            foreach (ImageView img in imagelist)
            {
                if (img.Name == imagename)
                    img.isSelected = true ;
                else
                    img.isSelected = false;
            }
        }
        /// <summary>
        /// Points all nine slots back at this clip and fills imagelist in slot order 1 to 9.
        /// Selection and snapshots iterate over imagelist.
        /// </summary>
        private void AssignImages()
        {
            ImageView1.clip = this;
            ImageView2.clip = this;
            ImageView3.clip = this;
            ImageView4.clip = this;
            ImageView5.clip = this;
            ImageView6.clip = this;
            ImageView7.clip = this;
            ImageView8.clip = this;
            ImageView9.clip = this;

            imagelist.Add(ImageView1);
            imagelist.Add(ImageView2);
            imagelist.Add(ImageView3);
            imagelist.Add(ImageView4);
            imagelist.Add(ImageView5);
            imagelist.Add(ImageView6);
            imagelist.Add(ImageView7);
            imagelist.Add(ImageView8);
            imagelist.Add(ImageView9);
        }
        private void btnSnapShot_Click(object sender, RoutedEventArgs e)
        {
            ScaleTransform st ;
            MemoryStream ms;
            foreach (ImageView img in imagelist)
            {
                // Each selected slot gets a file named after the clip without its extension, an
                // underscore and the last character of the slot name. For "beach.wmv" and
                // ImageView3 this gives "beach_3".
                if (img.isSelected == true)
                {
                    /*1. get the png from the MediaElement
                      * 2. Encode as JPG and store in iStore in the SubDirectory funcion.
                      * 3. display thumbnail image - explore function - appropriate settings.
                      */
                    string filenamewithoutextension = System.IO.Path.GetFileNameWithoutExtension(this.ClipViewName.ToString()) + "_" + img.Name.Substring(img.Name.Length - 1, 1);
                    st = new ScaleTransform();
                    // At 0.15 scale, a 640×480 video window renders to a 96×72 bitmap.
                    st.ScaleX = .15; st.ScaleY = .15; 
                    // Captures whatever frame the page's player is showing at the moment of the
                    // click.
                    wb = new WriteableBitmap(Page.player.VideoWindow, st);
                    ms = new MemoryStream();
                    EncodeJpeg(this.wb, ms);
                    //2 - Encode in Jpeg and stream to a file
                    Page.CreateIsolatedThumbNailImage(filenamewithoutextension + ".jpg", ms);
                    // The slot displays the same bitmap that was encoded. Its tooltip records the
                    // player's time text for that frame.
                    img.imgThumbnail.Source = wb;
                    //store the timecode on the thumbnail
                    img.SetToolTip(Page.player.TextTimeBalloon.Text);
                }
            }
            
            
            
        }
         public void GetAutoPreviews(MediaPlayerCS player)
        { 
        }
         #endregion
      /// <summary>
      /// Hands this clip to the page so the page can load it into the player.
      /// </summary>
      public void SetMediaElement()
       {
           Page.SetMediaElement(this);
       }

        /// <summary>
        /// Encodes a given image into a JPEG stream.
        /// </summary>
        /// <param name="destinationStream">the output stream to which to write the JPEG image.</param>
        public static void EncodeJpeg(WriteableBitmap bmp, Stream destinationStream)
        {
            // Bitmap pixels are read row by row, y outer and x inner, matching the order in which
            // Pixels stores them. Each channel goes into its own [x, y] byte plane.
            int width = bmp.PixelWidth;
            int height = bmp.PixelHeight;

            int[] pixels = bmp.Pixels;

            // Seperate out the RGB channels into a multi-dimensional jagged array of their own.
            byte[][,] raster = new byte[3][,];
            raster[0] = new byte[width, height];
            raster[1] = new byte[width, height];
            raster[2] = new byte[width, height];
            int index = 0;

            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    int color = pixels[index++];
                    // Each byte cast keeps the low 8 bits, and alpha is dropped. The pixel
                    // 0xFF336699 gives red 0x33, green 0x66 and blue 0x99.
                    raster[0][x, y] = (byte)(color >> 16);	// Red
                    raster[1][x, y] = (byte)(color >> 8);	// Green
                    raster[2][x, y] = (byte)color;			// Blue
                }
            }

            FluxJpeg.Core.ColorModel model = new FluxJpeg.Core.ColorModel { colorspace = FluxJpeg.Core.ColorSpace.RGB };
            FluxJpeg.Core.Image img = new FluxJpeg.Core.Image(model, raster);
            // Encodes at quality 95 straight into the caller's stream. The caller owns that stream
            // and its position afterwards.
            FluxJpeg.Core.Encoder.JpegEncoder encoder = new FluxJpeg.Core.Encoder.JpegEncoder(img, 95, destinationStream);

            encoder.Encode();
        }

        /// <summary>
        /// Decodes a JPEG image from a given stream.
        /// </summary>
        /// <param name="sourceStream">the stream from which to reader the JPEG image.</param>
        public static WriteableBitmap DecodeJpeg(Stream sourceStream)
        {
            JpegDecoder decoder = new JpegDecoder(sourceStream);
            DecodedJpeg jpeg = decoder.Decode();
            FluxJpeg.Core.Image img = jpeg.Image;

            // Converts the decoded image to RGB first, so the three raster planes read below are
            // red, green and blue.
            img.ChangeColorSpace(ColorSpace.RGB);
            int width = img.Width;
            int height = img.Height;
            
            WriteableBitmap bmp = new WriteableBitmap(width, height);
            int[] pixels = bmp.Pixels;

            byte[][,] raster = img.Raster;
            int index = 0;
            for (int y = 0; y < height; ++y)
            {
                for (int x = 0; x < width; ++x)
                {
                    // Alpha is forced to 0xFF, making every pixel opaque. unchecked lets the
                    // constant 0xFF000000, which exceeds int.MaxValue, become a negative int. Red
                    // 0x33, green 0x66 and blue 0x99 pack back to 0xFF336699.
                    pixels[index++] = unchecked((int)0xFF000000 | raster[0][x, y] << 16 | raster[1][x, y] << 8 | raster[2][x, y]);
                }
            }
         
            return bmp;
        }
    }
}
