/*
 * Loads the player's skin XAML, builds its visual tree and binds the named skin elements to the
 * player's fields. GetSkin either reads a packaged resource synchronously or starts an
 * asynchronous download, depending on UserDefinedSkin. For a downloaded skin,
 * SkinClient_DownloadStringCompleted parses the XAML and then runs the whole setup chain:
 * animations, visual lookups, wiring, autoplay, scale, placeholder, caption, media source and init
 * parameters. InitializeVisualElements needs MainCanvas to be loaded before it runs. It records
 * slider geometry that later thumb positioning relies on. ExpandShrink toggles the expanded state
 * through two skin animations.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using Microsoft.Web.Media.SmoothStreaming;
using System.Windows.Resources;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Browser;

namespace eldevia.silverlight.controls
{
    public partial class MediaPlayerCS : Canvas
    {
        /// <summary>
        /// Picks the animation from the state before the toggle. An expanded player shrinks and a
        /// shrunk one expands. The flag flips even when the skin lacks that animation, so it always
        /// tracks the requested state.
        /// </summary>
        private void ExpandShrink()
        {
            if (PlayerExpanded)
            {
                if (ShrinkPlayer != null)
                    ShrinkPlayer.Begin();
            }
            else
            {
                if (ExpandPlayer != null)
                    ExpandPlayer.Begin();
            }

            PlayerExpanded = !PlayerExpanded;
        }

        /// <summary>
        /// Only the default branch loads the canvas synchronously, and it does no further setup
        /// here. The user-defined branches defer all loading and initialization to the download
        /// callback.
        /// </summary>
        private void GetSkin()
        {
            if (UserDefinedSkin == MediaPlayerSkin.UserdefinedLocal || UserDefinedSkin == MediaPlayerSkin.UserdefinedRemote)
            {
                WebClient skinClient = new WebClient();
                // The handler is attached before either download starts, so no completion can be
                // missed.
                skinClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(SkinClient_DownloadStringCompleted);

                // The switch compares against the literal strings, so only these two values
                // trigger a download. Any other value that passed the outer check does nothing.
                switch (UserDefinedSkin)
                {
                    case "userdefinedlocal":
                        // A relative URI resolves against the application's origin. The remote
                        // case below requires an absolute address.
                        skinClient.DownloadStringAsync(new Uri(skinSource, UriKind.Relative));
                        break;

                    case "userdefinedremote":
                        skinClient.DownloadStringAsync(new Uri(skinSource, UriKind.Absolute));
                        break;
                }
            }
            else //Default skin load
            {
                // Reads the skin from the application package using skinSource as a relative
                // resource path.
                StreamResourceInfo skin = Application.GetResourceStream(new Uri(skinSource, UriKind.Relative));
                StreamReader skinreader = new StreamReader(skin.Stream);
                ControlXaml = skinreader.ReadToEnd();
                // The reader is closed before parsing. The XAML text is kept in ControlXaml.
                skinreader.Close();

                // Line breaks are stripped before parsing. The root element must be a Canvas,
                // because the "as" cast yields null for any other type.
                MainCanvas = XamlReader.Load(ControlXaml.Replace("\r\n", "")) as Canvas;
                Children.Add(MainCanvas); 
            }
        }

        /// <summary>
        /// Runs when the downloaded skin arrives. The success path repeats the default branch's
        /// parse and add, then performs the full initialization sequence in dependency order.
        /// </summary>
        private void SkinClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                StringReader skinReader = new StringReader(e.Result);
                ControlXaml = skinReader.ReadToEnd();

                MainCanvas = XamlReader.Load(ControlXaml.Replace("\r\n", "")) as Canvas;
                Children.Add(MainCanvas); 

                // Animation setup runs before InitializeVisualElements, which starts the
                // PlayerControls_Enter animation at its end. WireUp follows, once the element
                // fields it uses have been looked up.
                InitializeAnimationElements();
                InitializeVisualElements();
                WireUp();
                SetAutoPlay();
                SetScale();

                // Placeholder and caption are applied only when their source text is neither null
                // nor empty.
                if (placeholderSource != null && placeholderSource != String.Empty)
                    SetPlaceHolder();
                if (captionText != null && captionText != String.Empty)
                    SetCaption();

                // Both sources target VideoWindow. If both URIs are set, the audio one is assigned
                // last and wins.
                if (videoSourceUri != null)
                    VideoWindow.Source = videoSourceUri;
                if (audioSourceUri != null)
                    VideoWindow.Source = audioSourceUri;
                // Host parameters are copied into MediaParams and processed with a false argument
                // whenever the host supplies any.
                if (System.Windows.Application.Current.Host.InitParams != null)
                {
                    MediaParams = Application.Current.Host.InitParams;
                    ProcessParameters(false);
                }
            }
            else
            {
                // On a failed download, two text blocks are built from inline XAML in place of the
                // skin. The first is a fixed heading and the second shows the error.
                string skinerrortext = "<TextBlock xmlns='http://schemas.microsoft.com/client/2007' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' ";
                skinerrortext += "Canvas.Left='10' Canvas.Top='25' Text='S K I N  F A I L E D  T O  L O A D' Foreground='Gold' FontSize='14' ";
                skinerrortext += "FontWeight='Bold' FontFamily='Arial' FontStyle='Italic'/>";

                TextBlock skinerrortextblk = XamlReader.Load(skinerrortext) as TextBlock;
                Children.Add(skinerrortextblk);

                string skinexceptiontext = "<TextBlock xmlns='http://schemas.microsoft.com/client/2007' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' ";
                skinexceptiontext += "Canvas.Left='10' Canvas.Top='60' Foreground='Black' FontSize='12' Width='300' Height='100' TextWrapping='Wrap' ";
                skinexceptiontext += "FontWeight='Bold' FontFamily='Arial' FontStyle='Italic'/>";

                TextBlock skinexceptiontextblk = XamlReader.Load(skinexceptiontext) as TextBlock;
                // The outer and inner exception messages are joined with no separator. An absent
                // inner exception adds an empty string.
                skinexceptiontextblk.Text = e.Error.Message + (e.Error.InnerException != null ? e.Error.InnerException.Message : String.Empty);
                Children.Add(skinexceptiontextblk);
            }
        }

        /// <summary>
        /// Every lookup goes through FindName plus an "as" cast. A missing element, or one of a
        /// different type, leaves its field null, so skins may omit any of these parts. Code that
        /// uses the fields must test for null, as the geometry steps at the end do.
        /// </summary>
        private void InitializeVisualElements()
        {
            //Main Media and container elements
            SSME = MainCanvas.FindName("SSME") as SmoothStreamingMediaElement;
            StandardME = MainCanvas.FindName("StandardME") as MediaElement;
            MainBrush = MainCanvas.FindName("MainBrush") as VideoBrush;
            CaptureBrush = MainCanvas.FindName("CaptureBrush") as VideoBrush;
            CaptureBorder = MainCanvas.FindName("CaptureBorder") as Border;
            txtPoweredBy = MainCanvas.FindName("txtPoweredBy") as TextBlock;
            TrialText = MainCanvas.FindName("TrialText") as TextBlock;
            // The trial notice is hidden only when the player is not a trial and the skin actually
            // contains it.
            if (!isTrial && TrialText != null)
                TrialText.Visibility = Visibility.Collapsed;

            //Playercontrols object references
            PlayButtonCenter = MainCanvas.FindName("PlayButtonCenter") as Canvas;
            ExpandButton = MainCanvas.FindName("ExpandButton") as Canvas;
            MediaLibraryContainer = MainCanvas.FindName("MediaLibraryContainer") as Canvas;
            PlayerControls = MainCanvas.FindName("PlayerControls") as Canvas;
            MuteButton = MainCanvas.FindName("MuteButton") as Canvas;
            StopButton = MainCanvas.FindName("StopButton") as Canvas;
            // When CanFullScreen is false the button is never looked up, so FullScreenButton keeps
            // its previous value.
            if (CanFullScreen)
                FullScreenButton = MainCanvas.FindName("FullScreenButton") as Canvas;
            NextButton = MainCanvas.FindName("NextButton") as Canvas;
            PreviousButton = MainCanvas.FindName("PreviousButton") as Canvas;
            PlayPauseButton = MainCanvas.FindName("PlayPauseButton") as Canvas;
            DownloadProgressText = MainCanvas.FindName("DownloadProgressText") as TextBlock;
            CurrentTimeText = MainCanvas.FindName("CurrentTimeText") as TextBlock;
            TotalTimeText = MainCanvas.FindName("TotalTimeText") as TextBlock;

            //Placeholder Elements
            PlaceholderImage = MainCanvas.FindName("PlaceholderImage") as Image;
            PlaceHolder = MainCanvas.FindName("PlaceHolder") as ImageBrush;

            //Buffering element
            Buffering = MainCanvas.FindName("Buffering") as Canvas;
            BufferingText = MainCanvas.FindName("BufferingText") as TextBlock;
            BufferingArea = MainCanvas.FindName("BufferingArea") as Canvas;

            //Caption Elements
            CaptionTextBlock = MainCanvas.FindName("CaptionText") as TextBlock;
            CaptionArea = MainCanvas.FindName("CaptionArea") as Canvas;

            //Playercontrols - Time Slider
            DownloadProgressSlider = MainCanvas.FindName("DownloadProgressSlider") as Rectangle;
            TimeSlider = MainCanvas.FindName("TimeSlider") as Canvas;
            TimeThumb = MainCanvas.FindName("TimeThumb") as Canvas;
            TimeLine = MainCanvas.FindName("Timeline") as Canvas;
            TimeSlider_Highlight = MainCanvas.FindName("TimeSlider_Highlight") as Rectangle;
            TimeBalloon = MainCanvas.FindName("TimeBalloon") as Canvas;
            TextTimeBalloon = MainCanvas.FindName("txtTimeBalloon") as TextBlock;

            //Playercontrols - Volume Slider
            VolumeSlider = MainCanvas.FindName("VolumeSlider") as Canvas;
            VolumeThumb = MainCanvas.FindName("VolumeThumb") as Canvas;
            VolumeDownButton = MainCanvas.FindName("VolumeDownButton") as Canvas;
            VolumeUpButton = MainCanvas.FindName("VolumeUpButton") as Canvas;

            // The gallery container elements are bound only when LoadDefault is set. The gallery
            // button and the new-item form fields below are bound in either case.
            if (LoadDefault)
            {
                //Gallery element
                Gallery = MainCanvas.FindName("Gallery") as Canvas;
                GalleryItemContainer = MainCanvas.FindName("GalleryItemContainer") as Canvas;
                GalleryLeft = MainCanvas.FindName("GalleryLeft") as System.Windows.Shapes.Path;
                GalleryRight = MainCanvas.FindName("GalleryRight") as System.Windows.Shapes.Path;
            }
            GalleryButton = MainCanvas.FindName("GalleryButton") as Canvas;
            NewGalleryItemTitle = MainCanvas.FindName("txtNewGalleryTitle") as TextBox;
            GalleryItemThumbNail = MainCanvas.FindName("txtGalleryThumbNail") as TextBox;
            GalleryItemPlaceHolder = MainCanvas.FindName("txtGalleryPlaceHolder") as TextBox;
            GalleryItemClipURL = MainCanvas.FindName("txtGalleryClipURL") as TextBox;
            GalleryItemDescription = MainCanvas.FindName("txtGalleryDescription") as TextBox;
            GalleryItemCatalog = MainCanvas.FindName("cboCatalog") as ComboBox;
            GetGalleryThumbNail = MainCanvas.FindName("btnGetGalleryItemThumbNail") as Button;
            GetGalleryPlaceHolder = MainCanvas.FindName("btnGetGalleryItemPlaceHolder") as Button;
            GetGalleryItemClipURL = MainCanvas.FindName("btnGetGalleryItemClipURL") as Button;
            UploadGallery = MainCanvas.FindName("btnUploadNewGalleryItem") as Button;

            //DrillDown Mode element
            if (LoadDefault)
            {
                //Catalog
                Catalog = MainCanvas.FindName("Catalog") as Canvas;
                CatalogItemContainer = MainCanvas.FindName("CatalogItemContainer") as Canvas;
                CatalogUpButton = MainCanvas.FindName("CatalogUpButton") as Canvas;
                CatalogDownButton = MainCanvas.FindName("CatalogDownButton") as Canvas;
            }
            CatalogButton = MainCanvas.FindName("CatalogButton") as Canvas;
            CatLoading = MainCanvas.FindName("CatLoading") as TextBlock;
            NewCatalogTitle = MainCanvas.FindName("txtNewCatalogTitle") as TextBox;
            CatalogThumbNail = MainCanvas.FindName("txtCatalogThumbNail") as TextBox;
            CatalogDescription = MainCanvas.FindName("txtCatalogDescription") as TextBox;
            GetCatalogThumbnail = MainCanvas.FindName("btnGetCatalogThumbNail") as Button;
            SaveCatalog = MainCanvas.FindName("btnUploadNewCatalog") as Button;

            //Misc elements
            ClosedCaption = MainCanvas.FindName("ClosedCaption") as Canvas;
            ClosedCaptionButton = MainCanvas.FindName("ClosedCaptionButton") as Canvas;
            ClosedCaptionText = MainCanvas.FindName("ClosedCaptionText") as TextBlock;
            TopMenu = MainCanvas.FindName("Menu") as Canvas;
            AttachButton = MainCanvas.FindName("AttachButton") as Canvas;
            NewItemButton = MainCanvas.FindName("NewItemButton") as Canvas;
            NewCatalogButton = MainCanvas.FindName("NewCatalogButton") as Canvas;
            EmbedButton = MainCanvas.FindName("EmbedButton") as Canvas;
            RecordButton = MainCanvas.FindName("RecordButton") as Canvas;
            SocialButton = MainCanvas.FindName("SocialButton") as Canvas;
            HDButton = MainCanvas.FindName("HDButton") as Canvas;
            Attach = MainCanvas.FindName("AttachArea") as Canvas;
            NewMedia = MainCanvas.FindName("NewMediaArea") as Canvas;
            Embed = MainCanvas.FindName("EmbedArea") as Canvas;
            Record = MainCanvas.FindName("RecordArea") as Canvas;
            Social = MainCanvas.FindName("SocialArea") as Canvas;
            HD = MainCanvas.FindName("HDArea") as Canvas;
            NotLoggedIn = MainCanvas.FindName("NotLoggedInText") as TextBlock;
            CloseNewCatalog = MainCanvas.FindName("CloseNewCatalog") as Canvas;
            CloseNewMedia = MainCanvas.FindName("CloseNewMedia") as Canvas;
            CloseEmbed = MainCanvas.FindName("CloseEmbed") as Canvas;
            CloseRecord = MainCanvas.FindName("CloseRecord") as Canvas;
            CloseSocial = MainCanvas.FindName("CloseSocial") as Canvas;
            CloseHD = MainCanvas.FindName("CloseHD") as Canvas;
            AttachMedia = MainCanvas.FindName("btnAttachMedia") as Button;
            MediaURL = MainCanvas.FindName("txtMediaURL") as TextBox;
            PixelText = MainCanvas.FindName("PixelText") as TextBlock;
            SkinViewer = MainCanvas.FindName("SkinViewer") as Canvas;
            URLText = MainCanvas.FindName("URLText") as TextBox;
            EMBText = MainCanvas.FindName("EMBText") as TextBox;
            CopyEMBButton = MainCanvas.FindName("CopyEMBButton") as Canvas;
            CopyLinkButton = MainCanvas.FindName("CopyLinkButton") as Canvas;
            // The field name and the element name differ here: OptionBlueSkin is bound to the
            // element named OptionCompactSkin.
            OptionBlueSkin = MainCanvas.FindName("OptionCompactSkin") as RadioButton;
            OptionLarge = MainCanvas.FindName("OptionLarge") as RadioButton;
            OptionMedium = MainCanvas.FindName("OptionMedium") as RadioButton;
            OptionSmall = MainCanvas.FindName("OptionSmall") as RadioButton;
            OptionStandardSkin = MainCanvas.FindName("OptionStandardSkin") as RadioButton;
            btnEmail = MainCanvas.FindName("btnemail") as HyperlinkButton;
            btnFaceBook = MainCanvas.FindName("btnfacebook") as HyperlinkButton;
            btnMySpace = MainCanvas.FindName("btnmyspace") as HyperlinkButton;
            btnTwitter = MainCanvas.FindName("btntwitter") as HyperlinkButton;
            SSGraphContainer = MainCanvas.FindName("SSGraphContainer") as Canvas;
            CaptureStart = MainCanvas.FindName("CaptureStart") as Canvas;

            //Start the visuals
            if (PlayerControls_Enter != null)
                PlayerControls_Enter.Begin();
            // The caption area starts fully transparent.
            if (CaptionArea != null)
                CaptionArea.Opacity = 0.0;
            // The skin's original widths are captured as the full-scale reference for progress and
            // time displays.
            if (DownloadProgressSlider != null)
                DownloadSliderWidth = DownloadProgressSlider.Width;
            if (TimeSlider != null)
                TimeSliderWidth = TimeSlider.Width;
            if (TimeThumb != null)
            {
                // The thumb's range runs from its skin position to that position plus the slack in
                // the slider. For example, a left of 10, a slider of 200 and a thumb of 12 give a
                // maximum left of 198.
                TimeThumbLeft = Canvas.GetLeft(TimeThumb);
                // TimeSliderWidth stays 0 in a skin with a TimeThumb but no TimeSlider.
                TimeThumbMaxLeft = TimeThumbLeft + (TimeSliderWidth - TimeThumb.Width);
            }
            if (TimeSlider_Highlight != null)
            {
                // The design width is saved as the full-length value and the visible highlight is
                // collapsed to zero, so it starts empty.
                TimeSlider_HighlightWidth = TimeSlider_Highlight.Width;
                TimeSlider_Highlight.Width = 0;
            }
            if (VolumeThumb != null && VolumeSlider != null)
            {
                // Its left limit is recorded from the skin position before the thumb is moved. The
                // thumb is then placed at the slider's midpoint. For example, a slider at left 50
                // with width 80 puts the thumb at 90.
                VolumeThumbLeft = Canvas.GetLeft(VolumeThumb);
                VolumeThumbMaxLeft = VolumeThumbLeft + (VolumeSlider.Width - VolumeThumb.Width);
                Canvas.SetLeft(VolumeThumb, (VolumeSlider.Width / 2) + Canvas.GetLeft(VolumeSlider));
            }
        }
    }
}
