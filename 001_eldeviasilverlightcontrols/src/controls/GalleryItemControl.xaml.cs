using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.ComponentModel; //Added for DefaultValue
using System.Windows.Threading;


namespace eldevia.silverlight.controls.controls
{
    public partial class GalleryItemControl : Canvas
    {
        /// <summary>
        /// Receives the chosen video in SetSources; null when this item was built for the image
        /// viewer.
        /// </summary>
        MediaPlayerCS player;
        /// <summary>
        /// Gets the placeholder and caption only; no video is passed to the viewer.
        /// </summary>
        ImageViewerCS viewer;
        /// <summary>
        /// Counts ticks for both snapshot handlers and is reset on every MediaOpened, so the
        /// limits count from each opening.
        /// </summary>
        private int clipcounter = 0;
        /// <summary>
        /// Declared but not read or written in the shown code.
        /// </summary>
        private int playcounter = 0;
        /// <summary>
        /// Stopped and replaced on each MediaOpened.
        /// </summary>
        DispatcherTimer cliptimer;

        /// <summary>
        /// This is used as the Uri of the video - it is used as the video stream source.
        /// </summary>
        public string VideoUri;
        
        /// <summary>
        /// This is the id associated with the video - it is only used as a reference for the player's current member.
        /// </summary>
        public string VideoID;
        
        /// <summary>
        /// This is the place holder image that is used in the gallery - it should reference a png image - at present this control does not finagle a place holder image out of a video.
        /// </summary>
        public string PlaceHolder;
        
        /// <summary>
        /// This is used as the description for the item in question - it is handed on as the caption text.
        /// </summary>
        public string CaptionText;


        /// <summary>
        /// // If this control is tagged as a stream or not
        /// </summary>
        [DefaultValue(true)]
        public bool isStream {get;set;}

        /// <summary>
        /// Is there a closedcaption within this video
        /// </summary>
        [DefaultValue(false)]
        public bool isClosedCaption {get;set;}
        
        /// <summary>
        /// This should be set to true - otherwise the control will behave strangely when the user seeks through the video 
        /// </summary>
        [DefaultValue(true)]
        public bool PauseWhenSeeking {get;set;}

        /// <summary>
        /// Default constructor for standard control
        /// </summary>
        public GalleryItemControl()
        {
            // Required to initialize variables
            InitializeComponent();
        }

        /// <summary>
        /// Constructor for the media player
        /// </summary>
        /// <param name="Player">MediaPlayer that contains this gallery item</param>
        public GalleryItemControl(MediaPlayerCS Player)
        {
          
            // Named elements must exist before WireUp attaches handlers to them.
            InitializeComponent(); //Creates control definition
          WireUp();
          // The default constructor never calls WireUp, so an item built with it reacts to no
          // clicks or hovers.
          player = Player;
        }

        /// <summary>
        /// Constructor for the image viewer
        /// </summary>
        /// <param name="Viewer">ImageViewer that contains this gallery item</param>
        public GalleryItemControl(ImageViewerCS Viewer)
        {
            // Same order as the player constructor.
            InitializeComponent(); //Creates control definition
          WireUp();
          // Clicks on this item update this viewer only.
          viewer = Viewer;
        }

        /// <summary>
        /// Method to wire up the controls
        /// </summary>
        void WireUp()
        {
          //wire up clip and image mouse interactivity
          ClipImage.MouseLeftButtonDown +=new MouseButtonEventHandler(ClipImage_MouseLeftButtonDown);
          // Image, plain clip and stream clip all go to SetSources, so clicking any visible layer
          // selects the item.
          clip.MouseLeftButtonDown +=new MouseButtonEventHandler(clip_MouseLeftButtonDown);
          clip.MouseEnter += new MouseEventHandler(delegate(object sender, MouseEventArgs e) { clip.Play(); });
          // Hovering plays the preview and leaving pauses it.
          clip.MouseLeave += new MouseEventHandler(delegate(object sender, MouseEventArgs e) { clip.Pause(); });

          clip.MediaOpened += new RoutedEventHandler(clip_MediaOpened);
          // Failure is shown right away, apart from the 60-tick timeout in the snapshot handlers.
          clip.MediaFailed += new EventHandler<ExceptionRoutedEventArgs>(clip_MediaFailed);

          // Wired like the plain clip so the smooth streaming preview behaves the same.
          ssmeclip.MouseLeftButtonDown += new MouseButtonEventHandler(ssmeclip_MouseLeftButtonDown);
          ssmeclip.MouseEnter += new MouseEventHandler(delegate(object sender, MouseEventArgs e) { ssmeclip.Play(); });
          ssmeclip.MouseLeave += new MouseEventHandler(delegate(object sender, MouseEventArgs e) { ssmeclip.Pause(); });

          ssmeclip.MediaOpened += new RoutedEventHandler(ssmeclip_MediaOpened);
          // MediaOpened starts the snapshot timer for the stream element.
          ssmeclip.MediaFailed += new EventHandler<ExceptionRoutedEventArgs>(ssmeclip_MediaFailed);
        }

        /// <summary>
        /// Occurs if the smoothstreaming media element is unable to play the media
        /// </summary>
        /// <param name="sender">object that is being played</param>
        /// <param name="e">event arguments</param>
        void ssmeclip_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
          // Stops the spinner if the template has one, then shows the failure text.
          if ((Spin != null) && (Buffering != null))
          {
            Buffering.Visibility = Visibility.Collapsed;
            Spin.Stop();
          }

          // Failure text stays visible; nothing in this control hides it again.
          mediafailed.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Occurs if the media element is unable to play the media
        /// </summary>
        /// <param name="sender">object that is being played</param>
        /// <param name="e">event arguments</param>
        void clip_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
          // Same handling as the stream element's failure.
          if ((Spin != null) && (Buffering != null))
          {
            Buffering.Visibility = Visibility.Collapsed;
            Spin.Stop();
          }

          mediafailed.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// This method should be associated with the SmoothStreaming Element MediaOpened event.
        /// </summary>
        /// <param name="sender">object that is being played</param>
        /// <param name="e">event arguments</param>
        void ssmeclip_MediaOpened(object sender, RoutedEventArgs e)
        {
          // Starts playback so the timer can catch a Playing frame to pause on.
          ssmeclip.Play();

          // A new opening stops the earlier timer and counts its ticks from zero.
          if (cliptimer != null) cliptimer.Stop();
          clipcounter = 0;
          cliptimer = new DispatcherTimer();
          // 500 ms ticks: 15 ticks are 7.5 seconds and 60 ticks are 30 seconds.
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
          // Starts playback so the timer can catch a Playing frame to pause on.
          clip.Play();

          // A new opening stops the earlier timer and counts its ticks from zero.
          if (cliptimer != null) cliptimer.Stop();
          clipcounter = 0;
          cliptimer = new DispatcherTimer();
          // Same 500 ms interval as the stream path.
          cliptimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
          cliptimer.Tick += new EventHandler(takeSnapShot);
          cliptimer.Start();
        }
        
        /// <summary>
        /// Event that occurs when a user clicks on the catalog item from a clip perspective
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">event args</param>
        void clip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
          //update MediaPlayerCS Object with correct media data
          SetSources();
        }

        /// <summary>
        /// Event that occurs when a user clicks on the catalog item from a clip perspective
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">event args</param>
        void ssmeclip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
          //update MediaPlayerCS Object with correct media data
          SetSources();
        }

        /// <summary>
        /// Event that occurs when a user clicks on the catalog item from an image perspective
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="e">event args</param>
        void ClipImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
          //update MediaPlayerCS Object with correct media data
          SetSources();
        }

        /// <summary>
        /// Method used to set the correct sources for playing in a MediaPlayerCS.
        /// </summary>
        private void SetSources()
        {
          // The viewer is paused before its placeholder and caption change. A null field keeps the
          // viewer's previous value.
          if (viewer != null)
          {
            viewer.Pause();

            if (PlaceHolder != null)
              viewer.PlaceHolderSource = PlaceHolder.ToString();

            if (CaptionText != null)
              viewer.CaptionText = CaptionText.ToString();

            // Runs the viewer controls' enter storyboard so they appear for the new item.
            viewer.PlayerControls_Enter.Begin();
          }

          // When both viewer and player are set, both get updated.
          if (player != null)
          {
            // The player is stopped before any source changes so the old video does not keep
            // playing under the new settings.
            player.Stop();

            // An empty or null placeholder path falls back to this item's own image source.
            if ((PlaceHolder != null) && (PlaceHolder != string.Empty))
              player.PlaceHolderSource = PlaceHolder.ToString();
            else
              player.PlaceHolder.ImageSource = ClipImage.Source;

            // A null caption leaves the player's previous caption in place.
            if (CaptionText != null)
              player.CaptionText = CaptionText.ToString();


            //Add isStreaming, and isClosedCaption configuration to player.  
            player.isStream = isStream;
            // The stream and caption flags are copied every time, so defaults overwrite the
            // player's earlier values.
            player.isClosedCaption = isClosedCaption;

            // A null VideoUri throws here, after the placeholder and caption have already changed.
            player.VideoSource = VideoUri.ToString();

            // Copied along with the other settings for each selected item.
            player.PauseWhenSeeking = PauseWhenSeeking;
      
            //assign chapter id to mediaplayer
            player.CurrentMember.CurrentVideoID = VideoID;

            // Runs the player controls' enter storyboard so they appear for the new item.
            player.PlayerControls_Enter.Begin();
          }
        }

        /// <summary>
        /// This method should be executed when a Gallery Item begins to be viewed, since images, in some cases, can not be determined from a URL addres.
        /// </summary>
        public void GetImageFromVideo()
        {
          // ".ism/" picks the smooth streaming element, otherwise the plain MediaElement. A null
          // VideoUri throws.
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

          // The spinner shows until the snapshot timer or a failure hides it.
          if ((Spin != null) && (Buffering != null))
          {
            Buffering.Visibility = Visibility.Visible;
            Spin.Begin();
          }
        }
       
        /// <summary>
        /// This method will take the Snapshot of the MediaElement on the Gallery Items Item Mouse Enter Event (up to: http://code.msdn.microsoft.com/silverlightmultimediapr/Release/ProjectReleases.aspx?ReleaseId=4287 CurrentState=16)
        /// </summary>
        /// <param name="sender">object that has the preview and that generates the items update methods</param>
        /// <param name="e">event arguments</param>
        void takeSnapShot(Object sender, EventArgs e) //Currently not using sender.
        {
          // Ticks count from the last opening.
          clipcounter++;

          // Waits while Buffering only up to tick 15; later non-Playing ticks are ignored until
          // exactly tick 60.
          if ((clip.CurrentState == MediaElementState.Buffering) && (clipcounter < 15)) //wait up to 15 ticks ~ 7.5 seconds
            return;
          else if (clip.CurrentState == MediaElementState.Playing)
          {
            if ((Spin != null) && (Buffering != null))
            {
              Buffering.Visibility = Visibility.Collapsed;
              Spin.Stop();
            }
             
            // Stopped and paused on the first Playing frame, so that frame stays as the preview.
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

            // Dropping the source after the timeout ends loading; the failure text stays shown.
            clip.Source = null;
          }
        }

        /// <summary>
        /// This method will take the Snapshot of the smoothstreaming element on the Gallery Items Item Mouse Enter Event (up to: http://code.msdn.microsoft.com/silverlightmultimediapr/Release/ProjectReleases.aspx?ReleaseId=4287 CurrentState=16)
        /// </summary>
        /// <param name="sender">object that has the preview and that generates the items update methods</param>
        /// <param name="e">event arguments</param>
        void takessmeSnapShot(Object sender, EventArgs e) //Currently not using sender.
        {
          // Increments the same counter as takeSnapShot.
          clipcounter++;

          // 15-tick buffering wait, using the smooth streaming state enumeration.
          if ((ssmeclip.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Buffering) && (clipcounter < 15)) //wait up to 15 ticks ~ 7.5 seconds
            return;
          else if (ssmeclip.CurrentState == Microsoft.Web.Media.SmoothStreaming.SmoothStreamingMediaElementState.Playing)
          {
            if ((Spin != null) && (Buffering != null))
            {
              Buffering.Visibility = Visibility.Collapsed;
              Spin.Stop();
            }

            // Stopping the timer first means this pause runs once per opening.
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

            // Clears the stream source after 60 ticks, about 30 seconds, with no Playing state.
            ssmeclip.Source = null;
          }
        }
    }
}
