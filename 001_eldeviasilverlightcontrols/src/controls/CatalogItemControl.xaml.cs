using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel; //Added for DefaultValue
using eldevia.silverlight.controls.classes;
using System.Windows.Threading;

namespace eldevia.silverlight.controls.controls
{
    public partial class CatalogItemControl : Canvas
    {
        /// <summary>
        /// Set only by the media player constructor; BuildGallery fills this player's gallery when
        /// it is not null.
        /// </summary>
        MediaPlayerCS player;
        /// <summary>
        /// Set only by the image viewer constructor; the default constructor leaves both player and
        /// viewer null, so a click does nothing.
        /// </summary>
        ImageViewerCS viewer;
        /// <summary>
        /// Stopped and replaced with a new timer on every MediaOpened.
        /// </summary>
        System.Windows.Threading.DispatcherTimer cliptimer;
        /// <summary>
        /// Shared by both snapshot handlers and reset on every MediaOpened, so the 15 and 60 tick
        /// limits count from each opening of this item.
        /// </summary>
        private int clipcounter = 0;
        
        /// <summary>
        /// Cast from the Array passed to the constructor; a non-Canvas array fails here with an
        /// InvalidCastException.
        /// </summary>
        Canvas[] gallerys;
        
        /// <summary>
        /// Standard Default CatalogItemControl Constructor definition
        /// </summary>
        public CatalogItemControl()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        /// <summary>
        /// This is the constructor that should be used when you use the CatalogItemControl with the mediaplayer.
        /// </summary>
        /// <param name="Player">mediaplayer control that this catalog item is being associated with</param>
        /// <param name="Gallerys">array (should be pregenerated via document cycle for optimal performance) to be attached to the mediaplayer</param>
        public CatalogItemControl(MediaPlayerCS Player, Array Gallerys)
        {  
            InitializeComponent(); //Creates control definition  
            // WireUp touches the named XAML elements, so it must run after InitializeComponent has
            // created them.
            WireUp();
          
          player = Player;
          // BuildGallery enumerates this array, so passing null makes a later click throw.
          gallerys = (Canvas[])Gallerys; //set gallerys
        }

        /// <summary>
        /// This is the constructor that should be used when you use the CatalogItemControl with the image viewer.
        /// </summary>
        /// <param name="Viewer">image viewer control that this catalog item is being associated with</param>
        /// <param name="Gallerys">array (should be pregenerated via document cycle for optimal performance) to be attached to the imageviewer</param>
        public CatalogItemControl(ImageViewerCS Viewer, Array Gallerys)
        {
            InitializeComponent(); //Creates control definition  
            // Same order as the player constructor: elements must exist before handlers are
            // attached.
            WireUp();
          
            viewer = Viewer;
            gallerys = (Canvas[])Gallerys; //set gallerys      
        }

        /// <summary>
        /// This is where all the interactivity gets wired up
        /// </summary>
        void WireUp()
        {
          // Hover and click are taken on MainCanvas, so the image, captions and preview all share
          // one hit area.
          MainCanvas.MouseEnter += new MouseEventHandler(MainCanvas_MouseEnter);
          MainCanvas.MouseLeave += new MouseEventHandler(MainCanvas_MouseLeave);
          MainCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(MainCanvas_MouseLeftButtonDown);
          
          //wire up clip and image mouse interactivity          
          clip.MouseEnter += new MouseEventHandler(delegate(object sender, MouseEventArgs e) { clip.Play(); });
          // Hovering the preview plays it and leaving pauses it, so the preview only advances
          // under the pointer.
          clip.MouseLeave += new MouseEventHandler(delegate(object sender, MouseEventArgs e) { clip.Pause(); });

          // MediaOpened starts the snapshot timer; MediaFailed shows the failure text without
          // waiting for the timer.
          clip.MediaOpened += new RoutedEventHandler(clip_MediaOpened);
          clip.MediaFailed += new EventHandler<ExceptionRoutedEventArgs>(clip_MediaFailed);

          ssmeclip.MouseEnter += new MouseEventHandler(delegate(object sender, MouseEventArgs e) { ssmeclip.Play(); });
          ssmeclip.MouseLeave += new MouseEventHandler(delegate(object sender, MouseEventArgs e) { ssmeclip.Pause(); });

          ssmeclip.MediaOpened += new RoutedEventHandler(ssmeclip_MediaOpened);
          ssmeclip.MediaFailed += new EventHandler<ExceptionRoutedEventArgs>(ssmeclip_MediaFailed);
          
        }

        /// <summary>
        /// Occurs if the smoothstreaming media element is unable to play the media
        /// </summary>
        /// <param name="sender">object that is being played</param>
        /// <param name="e">event arguments</param>
        void ssmeclip_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
          // Spin and Buffering are null-checked in case a template drops them; the failure text
          // itself is always shown.
          if ((Spin != null) && (Buffering != null))
          {
            Buffering.Visibility = Visibility.Collapsed;
            Spin.Stop();
          }

          mediafailed.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Occurs if the media element is unable to play the media
        /// </summary>
        /// <param name="sender">object that is being played</param>
        /// <param name="e">event arguments</param>
        void clip_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
          if ((Spin != null) && (Buffering != null))
          {
            Buffering.Visibility = Visibility.Collapsed;
            Spin.Stop();
          }

          mediafailed.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Left button click that initiates filling the MediaElement with the correct data
        /// </summary>
        /// <param name="sender">object that is being played</param>
        /// <param name="e">event arguments</param>
        void MainCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
          //Load gallery with appropriate gallery items
          BuildGallery();
        }

        /// <summary>
        /// Mouse Leave storyboard initiation
        /// </summary>
        /// <param name="sender">object that is being played</param>
        /// <param name="e">event arguments</param>
        void MainCanvas_MouseLeave(object sender, MouseEventArgs e)
        {
          Mouse_Leave.Begin();
        }
        
        /// <summary>
        /// Mouse Enter storyboard initiation
        /// </summary>
        /// <param name="sender">object that is being played</param>
        /// <param name="e">event arguments</param>
        void MainCanvas_MouseEnter(object sender, MouseEventArgs e)
        {
          Mouse_Enter.Begin();
        }

        /// <summary>
        /// This will build out the MediaPlayer Gallery (where you would choose what to play)
        /// </summary>
        public void BuildGallery()
        {

          // Running left offset for each gallery item, reset to zero for each target.
          double countx;
         
          //if we have an ImageViewer that is instantiated correctly
          if ((viewer != null) && (viewer.GalleryItemContainer != null))
          {
            countx = 0;

            // Clearing first stops items from the last click staying beside the new ones. A Canvas
            // can have only one parent, so a gallery item still held by another container makes
            // Add throw.
            viewer.GalleryItemContainer.Children.Clear(); //clear out out gallery            

            // Width is rebuilt from zero, 112 per item: three items give a width of 336 and left
            // offsets 0, 112 and 224.
            viewer.GalleryItemContainer.Width = 0.0;
            
            //manually move over new items
            Canvas.SetLeft(viewer.GalleryItemContainer, 0);

            //add new gallery items
            foreach (Canvas gallery in gallerys)
            {
              // As in the player branch, null entries (a catalog with no clips) are skipped.
              if (gallery != null)
              {
                viewer.GalleryItemContainer.Children.Add(gallery);
                Canvas.SetLeft(gallery, countx);
                countx += 112;
                viewer.GalleryItemContainer.Width += 112;
              }
            }

            //show and build gallery and render any overflow
            viewer.Gallery.Visibility = Visibility.Visible;
            // Called after the width is final, so the slide show is built from the full item
            // strip.
            viewer.BuildSlideShow();

            //show container canvas
            viewer.Catalog.Visibility = Visibility.Visible;
          }

          // Independent of the viewer branch; when both are set, the player takes the same Canvas
          // objects, which are still children of the viewer container.
          if ((player != null) && (player.GalleryItemContainer != null))
          {
            countx = 0;

            player.GalleryItemContainer.Children.Clear(); //clear out out gallery            

            player.GalleryItemContainer.Width = 0.0;

            //manually move over new items
            Canvas.SetLeft(player.GalleryItemContainer, 0);

            //add new gallery items
            foreach (Canvas gallery in gallerys)
            {
              // Null entries are skipped and take no slot, so the items that remain stay 112 apart
              // with no gaps.
              if (gallery != null)
              {
                player.GalleryItemContainer.Children.Add(gallery);
                Canvas.SetLeft(gallery, countx);
                countx += 112;
                player.GalleryItemContainer.Width += 112;
              }
            }

            //show and build gallery and render any overflow
            player.Gallery.Visibility = Visibility.Visible;
          }
          
        }

        /// <summary>
        /// This method should be executed when a Catalog Item begins to be viewed, since images, in some cases, can not be determined from a URL addres.
        /// </summary>
        /// <param name="VideoUri">Uri of the video to preview</param>
        public void GetImageFromVideo(string VideoUri)
        {

          // A URI containing ".ism/" is sent to the smooth streaming element; anything else goes
          // to the plain MediaElement. A null VideoUri throws here.
          if (VideoUri.ToString().Contains(".ism/"))
          { 
            ssmeclip.Visibility = System.Windows.Visibility.Visible;

            ssmeclip.SmoothStreamingSource = new Uri(VideoUri, System.UriKind.RelativeOrAbsolute);
          }
          else
          {           
            clip.Visibility = System.Windows.Visibility.Visible;

            clip.Source = new Uri(VideoUri, System.UriKind.RelativeOrAbsolute);
          }

          // The spinner runs until a snapshot handler sees Playing, gives up, or MediaFailed
          // fires.
          if ((Spin != null) && (Buffering != null))
          {
            Buffering.Visibility = Visibility.Visible;
            Spin.Begin();
          }

        }

        /// <summary>
        /// This method should be associated with the SmoothStreaming Element MediaOpened event.
        /// </summary>
        /// <param name="sender">object that is being played</param>
        /// <param name="e">event arguments</param>
        void ssmeclip_MediaOpened(object sender, RoutedEventArgs e)
        {
          // Playback has to start before the timer can see the Playing state and pause on a frame.
          ssmeclip.Play();

          // A new opening stops the earlier timer and counts its ticks from zero.
          if (cliptimer != null) cliptimer.Stop();
          clipcounter = 0;
          cliptimer = new DispatcherTimer();
          // 500 ms ticks: 15 ticks make the 7.5 second buffering wait and 60 ticks make 30 seconds
          // before giving up.
          cliptimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
          cliptimer.Tick += new EventHandler(takessmeSnapShot);
          cliptimer.Start();
        }

        /// <summary>
        /// This method should be associated with the MediaOpened event.
        /// </summary>
        /// <param name="sender">object that is being played</param>
        /// <param name="e">event arguments</param>
        void clip_MediaOpened(object sender, RoutedEventArgs e)
        {
          clip.Play();

          // A new opening stops the earlier timer and counts its ticks from zero.
          if (cliptimer != null) cliptimer.Stop();
          clipcounter = 0;
          cliptimer = new DispatcherTimer();
          cliptimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
          cliptimer.Tick += new EventHandler(takeSnapShot);
          cliptimer.Start();
        }
        
        /// <summary>
        /// This method will take the Snapshot of the MediaElement on the Catalog Items Preview Mouse Event (up to: http://code.msdn.microsoft.com/silverlightmultimediapr/Release/ProjectReleases.aspx?ReleaseId=4287 CurrentState=16)
        /// </summary>
        /// <param name="sender">object that has the preview and that generates the items update methods</param>
        /// <param name="e">event arguments</param>
        void takeSnapShot(Object sender, EventArgs e) //Currently not using sender.
        {
          // Counts every tick whatever the state, including ticks before the timer is stopped.
          clipcounter++;

          // Until the 15th tick, Buffering only means wait. After that a Buffering item falls
          // through and is caught only at exactly 60.
          if ((clip.CurrentState == MediaElementState.Buffering) && (clipcounter < 15)) //wait up to 15 ticks ~ 7.5 seconds
            return;
          else if (clip.CurrentState == MediaElementState.Playing)
          {
            if ((Spin != null) && (Buffering != null))
            {
              Buffering.Visibility = Visibility.Collapsed;
              Spin.Stop();
            }

            // Pausing on the first Playing tick leaves that frame on screen as the item's preview.
            cliptimer.Stop();
            if (clip.Source != null)
              clip.Pause();
          }
          else if (clipcounter == 60) //blow it off if it doesn't get there in 60 tries
          {
            if ((Spin != null) && (Buffering != null))
            {
              Buffering.Visibility = Visibility.Collapsed;
              Spin.Stop();
            }

            mediafailed.Visibility = Visibility.Visible;

            cliptimer.Stop();

            // Clearing the source ends the attempt; a later open counts its ticks from zero.
            clip.Source = null;
          }
        }

        /// <summary>
        /// This method will take the Snapshot of the MediaElement on the Catalog Items Preview Mouse Event (up to: http://code.msdn.microsoft.com/silverlightmultimediapr/Release/ProjectReleases.aspx?ReleaseId=4287 CurrentState=16)
        /// </summary>
        /// <param name="sender">object that has the preview and that generates the items update methods</param>
        /// <param name="e">event arguments</param>
        void takessmeSnapShot(Object sender, EventArgs e) //Currently not using sender.
        {
          // Shares clipcounter with takeSnapShot, so ticks from either element count toward the
          // same limits.
          clipcounter++;

          // Same 15-tick buffering window as takeSnapShot, using the smooth streaming state
          // enumeration.
          if ((ssmeclip.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Buffering) && (clipcounter < 15)) //wait up to 15 ticks ~ 7.5 seconds
            return;
          else if (ssmeclip.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Playing)
          {
            if ((Spin != null) && (Buffering != null))
            {
              Buffering.Visibility = Visibility.Collapsed;
              Spin.Stop();
            }

            cliptimer.Stop();
            if (ssmeclip.Source != null)
              ssmeclip.Pause();
          }
          else if (clipcounter == 60) //blow it off if it doesn't get there in 60 tries
          {
            if ((Spin != null) && (Buffering != null))
            {
              Buffering.Visibility = Visibility.Collapsed;
              Spin.Stop();
            }

            mediafailed.Visibility = Visibility.Visible;

            cliptimer.Stop();

            // Gives up on the stream after 60 ticks, about 30 seconds, once the failure text is
            // shown.
            ssmeclip.Source = null;
          }
        }

    }
}
