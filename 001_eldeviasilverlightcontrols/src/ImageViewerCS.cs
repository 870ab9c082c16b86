/*
 * Shows pictures inside a XAML skin that is parsed into a Canvas, either from an application
 * resource or from a string downloaded by WebClient when a skin type and URI are given. Once the
 * skin is in place, named storyboards and elements are looked up, parts named for video playback
 * are collapsed, and mouse handlers are attached to whichever buttons the skin defines. A
 * downloaded catalog XML becomes catalog and gallery item controls, and BuildSlideShow gathers the
 * gallery items that the timer, Next and Previous step through. While an asynchronous skin loads,
 * the size, picture and caption setters only store their values, and the download handler applies
 * them once wiring is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.ComponentModel;
using System.Windows.Browser;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;
using System.IO;
using System.Windows.Markup;
using System.Xml.Linq;
using Path = System.Windows.Shapes.Path;

namespace eldevia.silverlight.controls
{
    /// <summary>
    /// Canvas that shows one picture at a time with an optional caption, a catalog panel, a
    /// scrolling gallery strip and player buttons, all defined by the skin's XAML rather than built
    /// in code. Elements are reached only by name through MainCanvas.FindName, so a skin may leave
    /// out any of them. When one is missing, its property stays null and the behaviour tied to it
    /// is skipped.
    /// </summary>
    public class ImageViewerCS : Canvas
    {

        #region Properties
        
        //ScaleWidth
        double scaleWidth;
        /// <summary>
        /// Also sets the Canvas Width. SetScale reads both ScaleWidth and ScaleHeight, so assigning
        /// the width first computes ScaleY from whatever height is stored (0 on a new control)
        /// until ScaleHeight is set as well.
        /// </summary>
        public double ScaleWidth {
            get { return scaleWidth; }
            set {
                scaleWidth = value;
                this.Width = scaleWidth;
                if (!SkinAsync)
                {
                    SetScale();
                }
            }
        }

        //ScaleHeight
        double scaleHeight;
        public double ScaleHeight
        {
            get { return scaleHeight; }
            set
            {
                scaleHeight = value;
                this.Height = scaleHeight;
                if (!SkinAsync)
                {
                    SetScale();
                }
            }
        }

        //Scale Transform
        ScaleTransform skinScale;
        /// <summary>
        /// Bound to the skin's RootTransform by InitializeAnimationElements. SetScale writes its
        /// ScaleX and ScaleY and does nothing while it is null.
        /// </summary>
        public ScaleTransform SkinScale
        {
            get { return skinScale; }
            set { skinScale = value; }
        }

        //PlaceHolderSource
        string placeholderSource;
        /// <summary>
        /// URI string of the main picture, relative or absolute. With a synchronous skin the setter
        /// loads it at once. During an asynchronous load only the string is kept, and the download
        /// handler applies it if it is non-empty.
        /// </summary>
        public string PlaceHolderSource
        {
            get { return placeholderSource; }
            set
            {
                placeholderSource = value;
                if (!SkinAsync)
                {
                    SetPlaceHolder();
                }
            }
        }

        //Caption
        string captionText;
        /// <summary>
        /// Text of the caption. The slide timer, Next and Previous only overwrite it once it is
        /// non-null, so a viewer that never received a caption keeps none while slides change.
        /// </summary>
        public string CaptionText
        {
            get { return captionText; }
            set
            {
                captionText = value;
                if (!SkinAsync)
                {
                    SetCaption();
                }
            }
        }

        /// <summary>
        /// Skin elements found by InitializeVisualElements. They are public, but they are
        /// reassigned from the skin each time it is wired up.
        /// </summary>
        public Canvas CaptionArea { get; set; }
        public Canvas PlayerControls { get; set; }
        public Canvas FullScreenButton { get; set; }
        public Canvas NextButton { get; set; }
        public Canvas PreviousButton { get; set; }
        public Canvas PlayPauseButton { get; set; }
        public Canvas GalleryButton { get; set; }
        public Canvas CatalogButton { get; set; }
        public Canvas Gallery { get; set; }
        public Canvas GalleryItemContainer { get; set; }
        public Storyboard PlayerControls_Enter { get; set; }

        //Show/Hide Catalog Button
        [DefaultValue(true)]
        bool showcatalogbutton;
        /// <summary>
        /// DefaultValue is designer metadata only, so the field starts false. WireUp assigns true
        /// to both flags, which means a value set before an asynchronous skin finishes wiring up is
        /// replaced by true. Without a CatalogButton in the skin, only the flag is stored.
        /// </summary>
        [DefaultValue(true)]
        public bool ShowCatalogButton {
            get { return showcatalogbutton; }
            set {
                showcatalogbutton = value;
                if (CatalogButton != null) {
                    if (showcatalogbutton)
                    { CatalogButton.Visibility = Visibility.Visible; }
                    else
                    { CatalogButton.Visibility = Visibility.Collapsed; }
                }
            }
        }

        //Show/Hide Gallery Button
        [DefaultValue(true)]
        bool showgallerybutton;
        /// <summary>
        /// Same rules as ShowCatalogButton, applied to GalleryButton.
        /// </summary>
        [DefaultValue(true)]
        public bool ShowGalleryButton {
            get { return showgallerybutton; }
            set {
                showgallerybutton = value;
                if (GalleryButton != null)
                {
                    if (showgallerybutton)
                    { GalleryButton.Visibility = Visibility.Visible; }
                    else {
                        GalleryButton.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        //Slide Show Interval in seconds
        int interval;
        /// <summary>
        /// Seconds between automatic slide changes. TimeSpan(0,0,0,value,0) takes days, hours,
        /// minutes, seconds and milliseconds, so 5 gives five seconds. SlideTimer exists only after
        /// WireUp, which also resets the interval to 3 seconds, so this must be set after the skin
        /// is wired up.
        /// </summary>
        public int Interval
        {
            get { return interval; }
            set { 
                interval = value;
                SlideTimer.Interval = new TimeSpan(0, 0, 0, value, 0);
            }
        }

        public Canvas Catalog { get; set; }
        /// <summary>
        /// Root Canvas parsed from the skin XAML and added as this control's child. It is null
        /// until a skin has loaded, and every FindName lookup in this class goes through it.
        /// </summary>
        Canvas MainCanvas { get; set; }
        string ControlXaml { get; set; }

        /// <summary>
        /// Reads the browser's window.screen object through the HTML bridge, and FullScreenVideo
        /// takes its width and height from it. A missing screen object raises
        /// InvalidOperationException instead of returning null.
        /// </summary>
        static ScriptObject Screen
        {
            get
            {
                ScriptObject screen = (ScriptObject)((ScriptObject)HtmlPage.Window).GetProperty("screen");
                if (screen == null)
                {
                    throw new InvalidOperationException();
                }
                return screen;
            }
        }

        //SkinSource
        string skinSource;
        /// <summary>
        /// Assigning this starts loading the skin. GetSkin either parses an application resource at
        /// once or starts a download, so UserDefinedSkin must already be set when this is assigned.
        /// </summary>
        string SkinSource
        {
            get { return skinSource; }
            set
            {
                skinSource = value;
                GetSkin();
            }
        }

        /// <summary>
        /// Decides how GetSkin and SetScale treat SkinSource. Only the two-argument constructor
        /// sets it, so it stays null for the other constructors.
        /// </summary>
        string UserDefinedSkin { get; set; }

        //Collection of gallery items.
        List<controls.GalleryItemControl> Slides;

        TextBlock CaptionTextBlock { get; set; }
        Storyboard PlayerControls_Leave { get; set; }
        Storyboard PlayPauseButton_Enter { get; set; }
        Storyboard PlayPauseButton_Leave { get; set; }
        Storyboard PlayPauseButton_Down { get; set; }
        Storyboard PlayPauseButton_Up { get; set; }
        Storyboard PlaySymbol_Show { get; set; }
        Storyboard PlaySymbol_Hide { get; set; }
        Storyboard PauseSymbol_Show { get; set; }
        Storyboard PauseSymbol_Hide { get; set; }
        Storyboard StopButton_Enter { get; set; }
        Storyboard FullScreenButton_Enter { get; set; }
        Storyboard FullScreenButton_Leave { get; set; }
        Storyboard FullScreenButton_Down { get; set; }
        Storyboard FullScreenButton_Up { get; set; }
        Storyboard PreviousButton_Enter { get; set; }
        Storyboard PreviousButton_Leave { get; set; }
        Storyboard PreviousButton_Down { get; set; }
        Storyboard PreviousButton_Up { get; set; }
        Storyboard NextButton_Enter { get; set; }
        Storyboard NextButton_Leave { get; set; }
        Storyboard NextButton_Down { get; set; }
        Storyboard NextButton_Up { get; set; }
        /// <summary>
        /// Windowed size saved by FullScreenVideo and put back by RestoreFullScreenVideo.
        /// </summary>
        double BeforeFullScreenWidth { get; set; }
        double BeforeFullScreenHeight { get; set; }
        Image PlaceholderImage { get; set; }
        ImageBrush PlaceHolder { get; set; }
        Canvas CatalogItemContainer { get; set; }
        Canvas CaptionClose { get; set; }
        Canvas CatalogUpButton { get; set; }
        Canvas CatalogDownButton { get; set; }
        Storyboard CatalogButton_Enter { get; set; }
        Storyboard CatalogButton_Leave { get; set; }
        Storyboard CatalogButton_Up { get; set; }
        Storyboard CatalogButton_Down { get; set; }
        Storyboard CatalogUpButton_Up { get; set; }
        Storyboard CatalogUpButton_Down { get; set; }
        Storyboard CatalogDownButton_Up { get; set; }
        Storyboard CatalogDownButton_Down { get; set; }
        Storyboard CatalogUpButton_Enter { get; set; }
        Storyboard CatalogUpButton_Leave { get; set; }
        Storyboard CatalogDownButton_Enter { get; set; }
        Storyboard CatalogDownButton_Leave { get; set; }
        Storyboard GalleryButton_Enter { get; set; }
        Storyboard GalleryButton_Leave { get; set; }
        Path GalleryLeft { get; set; }
        Path GalleryRight { get; set; }
        Storyboard GalleryButton_Up { get; set; }
        Storyboard GalleryButton_Down { get; set; }
        Storyboard GalleryLeft_Enter { get; set; }
        Storyboard GalleryLeft_Leave { get; set; }
        Storyboard GalleryRight_Enter { get; set; }
        Storyboard GalleryRight_Leave { get; set; }
        Storyboard GalleryLeft_Down { get; set; }
        Storyboard GalleryLeft_Up { get; set; }
        Storyboard GalleryRight_Down { get; set; }
        Storyboard GalleryRight_Up { get; set; }
        Storyboard ImageFade_In { get; set; }
        Storyboard ImageFade_Out { get; set; }
        Storyboard Caption_Show { get; set; }
        Storyboard Caption_Hide { get; set; }
        Storyboard CaptionClose_Enter { get; set; }
        Storyboard CaptionClose_Leave { get; set; }
        TextBlock SkinFailed { get; set; }
        TextBlock CatLoading { get; set; }
        /// <summary>
        /// True from the two-argument constructor until the downloaded skin is wired up. While it
        /// is true, the size, placeholder and caption setters only store their values.
        /// </summary>
        bool SkinAsync { get; set; }
        /// <summary>
        /// Both flags start false, so the first PlayPause press plays, and the first Next or
        /// Previous press runs Pause even though the timer never started. Play and Pause always
        /// leave them with opposite values.
        /// </summary>
        bool isPlaying { get; set; }
        bool isPaused { get; set; }
        DispatcherTimer SlideTimer { get; set; }
        /// <summary>
        /// Filled by BuildSlideShow. CurrentSlide indexes the slide after the one on screen and
        /// ranges from 0 to SlideCount.
        /// </summary>
        int SlideCount { get; set; }
        int CurrentSlide { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Loads the built-in default skin synchronously through the SkinSource setter. The three
        /// calls must follow in this order: each FindName needs MainCanvas,
        /// InitializeVisualElements starts a storyboard that InitializeAnimationElements finds, and
        /// WireUp only attaches handlers to elements already found.
        /// </summary>
        public ImageViewerCS()
        {
            SkinSource = global::MediaPlayerSkin.MediaplayerCS;
            InitializeAnimationElements();
            InitializeVisualElements();
            WireUp();
           
        }

        /// <summary>
        /// A null name loads nothing: no skin, no timer and no handlers are created, and the
        /// control stays an empty Canvas.
        /// </summary>
        public ImageViewerCS(string SkinName)
        {
            if (SkinName != null)
            {
                SkinSource = SkinName;
                InitializeAnimationElements();
                InitializeVisualElements();
                WireUp();
            }
        }

        /// <summary>
        /// Starts an asynchronous skin download. UserDefinedSkin is set before SkinSource because
        /// the SkinSource setter calls GetSkin, which reads it. A SkinType other than the two
        /// literals leaves both unset and loads nothing. The remaining initialisation runs in
        /// SkinClient_DownloadStringCompleted.
        /// </summary>
        public ImageViewerCS(string SkinType, string SkinUri)
        {
            if (SkinType != null && SkinUri != null)
            {
                SkinAsync = true;
                switch (SkinType)
                {
                    case "userdefinedlocal":
                        {
                            UserDefinedSkin = MediaPlayerSkin.UserdefinedLocal;
                            SkinSource = SkinUri;
                        }
                        break;
                    case "userdefinedremote":
                        {
                            UserDefinedSkin = MediaPlayerSkin.UserdefinedRemote;
                            SkinSource = SkinUri;
                        }
                        break;
                }
            }
        }
        #endregion

        #region Timer

        //The tick event that keeps track of the main brush fade.
        private void SlideTimer_Tick(object sender, EventArgs e)
        {
          
            // CurrentSlide holds the index of the slide to show next and wraps to 0 on reaching
            // SlideCount. With 3 slides the ticks show 0, 1, 2, 0. BuildSlideShow must have run
            // first; an album with no slides shows nothing.
            if (SlideCount == 0) { return; }
            if (ImageFade_Out != null) { ImageFade_Out.Begin(); }
                if (CurrentSlide == SlideCount) { CurrentSlide = 0; }
                // Setting PlaceHolderSource runs SetPlaceHolder, which updates both the Image and
                // the ImageBrush. The guard here only requires the brush to exist.
                if (PlaceHolder != null) { PlaceHolderSource = Slides[CurrentSlide].PlaceHolder; }
                // The caption follows the slides only while CaptionArea's opacity is not 0.
                // Otherwise ticks change only the picture.
                if (CaptionArea != null) { 
                    if (CaptionArea.Opacity != 0)
                {
                    if (CaptionText != null) { CaptionText = Slides[CurrentSlide].CaptionText; }
                   }
                }
                if (ImageFade_In != null) { ImageFade_In.Begin(); }
                CurrentSlide = CurrentSlide + 1;

        }

        #endregion

        #region Player Controls

        //Mouse Leave events to let the controls fade away image is fuly onscreen.
        private void PlayerControls_MouseLeave(object sender, MouseEventArgs e)
        {
            if (PlayerControls_Leave != null)
            {
                PlayerControls_Leave.Begin();
            }
        }

        //Mouse Enter events to bring the controls back when getting ready to move.
        private void PlayerControls_MouseEnter(object sender, MouseEventArgs e)
        {
            if (PlayerControls_Enter != null)
            {
                PlayerControls_Enter.Begin();
            }
        }

        //Main Event Handler for FullScreenButton
        private void Content_FullScreenChanged(object sender, EventArgs e)
        {
            // FullScreenChanged fires on every switch, including leaving full screen without the
            // button, so both resizing paths run from here.
            if (Application.Current.Host.Content.IsFullScreen)
                FullScreenVideo();
            else
                RestoreFullScreenVideo();
        }

        //Mouse Up - Next Button
        private void NextButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
            if (NextButton_Up != null) { NextButton_Up.Begin(); }
            // A manual step stops an active slide show first. Pause also makes CaptionArea
            // visible.
            if (!isPaused) {
                Pause();
            }
            // An album with no pictures has no slide to show.
            if (SlideCount == 0) { return; }
            if (ImageFade_Out != null) { ImageFade_Out.Begin(); }
            // Steps like the timer tick, except that the caption is replaced whether or not
            // CaptionArea is showing. With 3 slides and CurrentSlide 3, the index wraps to 0,
            // slide 0 is shown, and 1 is left for the next step.
            if (CurrentSlide == SlideCount) { CurrentSlide = 0; }
            if (PlaceHolder != null) { PlaceHolderSource = Slides[CurrentSlide].PlaceHolder; }
            if (CaptionText != null) { CaptionText = Slides[CurrentSlide].CaptionText; }
            if (ImageFade_In != null) { ImageFade_In.Begin(); }
            CurrentSlide = CurrentSlide + 1;
           
        }

        //Mouse Down - Next Button
        private void NextButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (NextButton_Down != null) { NextButton_Down.Begin(); }
        }

        //Mouse Leave - Next Button
        private void NextButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (NextButton_Leave != null) { NextButton_Leave.Begin(); }
        }

        //Mouse Enter - Next Button
        private void NextButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (NextButton_Enter != null) { NextButton_Enter.Begin(); }
        }

        //Mouse Up Previous Button
        private void PreviousButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (PreviousButton_Up != null) { PreviousButton_Up.Begin(); }
            if (!isPaused)
            {
                Pause();
            }
            // With no slides there is nothing to step back to, and Slides may not even exist yet.
            if (SlideCount == 0) { return; }
            if (ImageFade_Out != null) { ImageFade_Out.Begin(); }
            // CurrentSlide is the slide after the one on screen (0 while the first is). The slide
            // before the one on screen is shown, the first wrapping to the last, and the index is
            // left after it for Next and the timer: with 3 slides, 2 shows slide 0 and leaves 1.
            if (CurrentSlide <= 1) { CurrentSlide = SlideCount + 1; }
            CurrentSlide = CurrentSlide - 2;
            if (PlaceHolder != null) { PlaceHolderSource = Slides[CurrentSlide].PlaceHolder; }
            if (CaptionText != null) { CaptionText = Slides[CurrentSlide].CaptionText; }
            if (ImageFade_In != null) { ImageFade_In.Begin(); }
            CurrentSlide = CurrentSlide + 1;


            
        }

        //Mouse Down Previous Button
        private void PreviousButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (PreviousButton_Down != null) { PreviousButton_Down.Begin(); }
        }

        //Mouse Leave Previous Button
        private void PreviousButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (PreviousButton_Leave != null) { PreviousButton_Leave.Begin(); }
        }

        //Mouse Enter Previous Button
        private void PreviousButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (PreviousButton_Enter != null) { PreviousButton_Enter.Begin(); }
        }


        //Mouse Left Button Up in FullScreen Button Control area
        private void FullScreenButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (FullScreenButton_Up != null) { FullScreenButton_Up.Begin(); }
        }

        //Mouse Left Button Down in FullScreen Button Control area
        private void FullScreenButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (FullScreenButton_Down != null) { FullScreenButton_Down.Begin(); }
            // Toggling IsFullScreen inside a handler for a user click is what Silverlight accepts
            // for entering full screen. The resize itself happens in Content_FullScreenChanged.
            Application.Current.Host.Content.IsFullScreen = !Application.Current.Host.Content.IsFullScreen;
        }

        //Mouse Leave FullScreen Button
        private void FullScreenButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (FullScreenButton_Leave != null) { FullScreenButton_Leave.Begin(); }
        }

        //Mouse Enter FullScreen Button
        private void FullScreenButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (FullScreenButton_Enter != null) { FullScreenButton_Enter.Begin(); }
         
        }

        //Mouse Leave PlayPause
        private void PlayPauseButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (PlayPauseButton_Leave != null) { PlayPauseButton_Leave.Begin(); }
        }

        //Mouse Up PlayPause
        private void PlayPauseButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (PlayPauseButton_Up != null) { PlayPauseButton_Up.Begin(); }
        }

        //Mouse Enter PlayPause
        private void PlayPauseButton_MouseEnter(object sender, MouseEventArgs e)
        {
            
            if (PlayPauseButton_Enter != null) { PlayPauseButton_Enter.Begin(); }
        }

        //Mouse Down PlayPause
        private void PlayPauseButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (PlayPauseButton_Down != null) { PlayPauseButton_Down.Begin(); }
            // The press, not the release, switches between Play and Pause.
            SetPlayPauseState();
        }

        private void GalleryButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (GalleryButton_Up != null) { GalleryButton_Up.Begin(); }
        }

        private void GalleryButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (GalleryButton_Down != null) { GalleryButton_Down.Begin(); }

            // Toggles the gallery panel. Gallery_MouseLeave collapses it again when the pointer
            // leaves it.
            if (Gallery != null)
            {
                
                    if (Gallery.Visibility == Visibility.Collapsed)
                    {
                        Gallery.Visibility = Visibility.Visible;
                    }
                    else { Gallery.Visibility = Visibility.Collapsed; }
                
            }
        }

        //Mouse Leave Gallery Button
        private void GalleryButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (GalleryButton_Leave != null) { GalleryButton_Leave.Begin(); }
        }

        //Mouse Enter Gallery Button
        private void GalleryButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (GalleryButton_Enter != null) { GalleryButton_Enter.Begin(); }
        }

        //Mouse Leave on Gallery
        private void Gallery_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the panel collapses it instead of toggling it, so the next GalleryButton
            // press shows it again. Catalog_MouseLeave does the same for the catalog.
            if (Gallery != null) { Gallery.Visibility = Visibility.Collapsed; }
        }

        //Mouse Leave GalleryRight
        private void GalleryRight_MouseLeave(object sender, MouseEventArgs e)
        {
            if (GalleryRight_Leave != null) { GalleryRight_Leave.Begin(); }
        }

        //Mouse Enter GalleryRight
        private void GalleryRight_MouseEnter(object sender, MouseEventArgs e)
        {
            if (GalleryRight_Enter != null) { GalleryRight_Enter.Begin(); }
        }

        //Mouse Leave GalleryLeft
        private void GalleryLeft_MouseLeave(object sender, MouseEventArgs e)
        {
            if (GalleryLeft_Leave != null) { GalleryLeft_Leave.Begin(); }
        }

        //Mouse Enter GalleryLeft
        private void GalleryLeft_MouseEnter(object sender, MouseEventArgs e)
        {
            if (GalleryLeft_Enter != null) { GalleryLeft_Enter.Begin(); }
        }

        //Mouse Up GalleryRight
        private void GalleryRight_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (GalleryRight_Up != null) { GalleryRight_Up.Begin(); }
        }

        //Mouse Down GalleryRight
        private void GalleryRight_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (GalleryRight_Down != null) { GalleryRight_Down.Begin(); }
            if (GalleryItemContainer != null) {
                // i is how far the strip is scrolled to the left (Left 0 gives 0). Each press
                // moves one 672-wide page further while content remains past the page on screen.
                // With Width 1500, Left goes from 0 to -672 to -1344, and at i 1344 the test 1500
                // <= 2016 stops further moves. Strips 672 wide or narrower never scroll.
                double i = Canvas.GetLeft(GalleryItemContainer) * -1;
                if (this.GalleryItemContainer.Width > 672) {
                    if (this.GalleryItemContainer.Width > i) {
                        if (this.GalleryItemContainer.Width <= (i + 672)) {
                            return;
                        }
                        Canvas.SetLeft(this.GalleryItemContainer, (i + 672) * -1);
                    }
                }
            }
        }

        //Mouse Up GalleryLeft
        private void GalleryLeft_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (GalleryLeft_Up != null) { GalleryLeft_Up.Begin(); }
        }

        //Mouse Down GalleryLeft
        private void GalleryLeft_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (GalleryLeft_Down != null) { GalleryLeft_Down.Begin(); }
            if (GalleryItemContainer != null)
            {
                // Moves back one 672-wide page while the strip is scrolled at all. From Left -1344
                // it goes to -672 and then to 0, where i is 0 and further presses do nothing.
                double i = Canvas.GetLeft(GalleryItemContainer) * -1;
                if (this.GalleryItemContainer.Width > 672)
                {
                    if (i != 0)
                    {
                        Canvas.SetLeft(this.GalleryItemContainer, (i - 672) * -1);
                    }
                }
            }
        }

        private void CatalogButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (CatalogButton_Up != null) { CatalogButton_Up.Begin(); }
        }

        //Mouse Down CatalogButton
        private void CatalogButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CatalogButton_Down != null) { CatalogButton_Down.Begin(); }
            if (Catalog != null)
            {
                if (Catalog.Visibility == Visibility.Collapsed)
                {
                    Catalog.Visibility = Visibility.Visible;
                }
                else { Catalog.Visibility = Visibility.Collapsed; }
            }
        }

        //Mouse Leave CatalogButton
        private void CatalogButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (CatalogButton_Leave != null) { CatalogButton_Leave.Begin(); }
        }

        //Mouse Enter CatalogButton
        private void CatalogButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (CatalogButton_Enter != null) { CatalogButton_Enter.Begin(); }
        }

        //Mouse Leave Catalog
        private void Catalog_MouseLeave(object sender, MouseEventArgs e)
        {
            if (Catalog != null) { Catalog.Visibility = Visibility.Collapsed; }
        }

        //Mouse Up CatalogDownButton
        private void CatalogDownButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (CatalogDownButton_Up != null) { CatalogDownButton_Up.Begin(); }
        }

        //Mouse Down CatalogDownButton
        private void CatalogDownButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CatalogDownButton_Down != null) { CatalogDownButton_Down.Begin(); }
            if (CatalogItemContainer != null)
            {
                // Steps 354 back toward the top while Top is not 0: from -708 to -354 and then to
                // 0. A container 362 high or less never moves.
                double i = Canvas.GetTop(CatalogItemContainer) * -1;
                if (this.CatalogItemContainer.Height > 362)
                {
                    if (i != 0)
                    {
                        Canvas.SetTop(this.CatalogItemContainer, (i - 354) * -1);
                    }
                }
            }
        }

        //Mouse Leave CatalogDownButton
        private void CatalogDownButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (CatalogDownButton_Leave != null) { CatalogDownButton_Leave.Begin(); }
        }

        //Mouse Enter CatalogDownButton
        private void CatalogDownButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (CatalogDownButton_Enter != null) { CatalogDownButton_Enter.Begin(); }
        }

        //Mouse Up CatalogUpButton
        private void CatalogUpButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (CatalogUpButton_Up != null) { CatalogUpButton_Up.Begin(); }
        }

        //Mouse Down CatalogUpButton
        private void CatalogUpButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CatalogUpButton_Down != null) { CatalogUpButton_Down.Begin(); }
            if (CatalogItemContainer != null)
            {
                // Scrolls in steps of 354 until the bottom of the content falls inside the
                // 362-high view. With Height 800, Top goes from 0 to -354 to -708, and then 708 +
                // 362 = 1070 >= 800 stops it. Containers 362 high or less never scroll.
                double i = Canvas.GetTop(CatalogItemContainer) * -1;
                if (this.CatalogItemContainer.Height > 362)
                {
                    if (this.CatalogItemContainer.Height > i)
                    {
                        if (this.CatalogItemContainer.Height <= (i + 362)) 
                        {
                            return;
                        }
                        Canvas.SetTop(this.CatalogItemContainer, (i + 354) * -1);
                    }
                }
            }
        }

        //Mouse Leave CatalogUpButton
        private void CatalogUpButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (CatalogUpButton_Leave != null) { CatalogUpButton_Leave.Begin(); }
        }

        //Mouse Enter CatalogUpButton
        private void CatalogUpButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (CatalogUpButton_Enter != null) { CatalogUpButton_Enter.Begin(); }
        }

        //Mouse Enter CaptionClose
        private void CaptionClose_MouseEnter(object sender, MouseEventArgs e)
        {
            if (CaptionClose_Enter != null) { CaptionClose_Enter.Begin(); }
        }

        //Mouse Leave CaptionClose
        private void CaptionClose_MouseLeave(object sender, MouseEventArgs e)
        {
            if (CaptionClose_Leave != null) { CaptionClose_Leave.Begin(); }
        }

        //Mouse Down CaptionClose
        private void CaptionClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only starts Caption_Hide. CaptionText keeps its value.
            if (Caption_Hide != null) { Caption_Hide.Begin(); }
        }

        //Mouse Leave Caption_Area
        private void CaptionArea_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        //Mouse Enter Caption_Area
        private void CaptionArea_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering brings a hidden caption back. A caption that is already showing is left
            // alone.
            if (CaptionArea.Opacity == 0) {
                if (Caption_Show != null) { Caption_Show.Begin(); }
            }
        }

        #endregion

        #region Core

        /// <summary>
        /// Wires-up this media player controls events.
        /// </summary>
        //Setup the Event Handlers - So we know when someone clicks on the control.
        private void WireUp()
        {
            //Timer
            SlideTimer = new DispatcherTimer();
            //Control the speed of the Slide Show
            SlideTimer.Interval = new TimeSpan(0, 0, 0, 3, 0);
            // The timer is created here, so Interval, Play and Pause depend on WireUp having run.
            // The asynchronous path creates a fresh 3-second timer when the skin arrives.
            SlideTimer.Tick += new EventHandler(SlideTimer_Tick);
            //Attach events
            //-Full Screen Event Handler
            Application.Current.Host.Content.FullScreenChanged += new EventHandler(Content_FullScreenChanged);

            //-Only if PlayPause was found in Skinfile.
            if (PlayPauseButton != null)
            {
                PlayPauseButton.MouseLeftButtonDown += new MouseButtonEventHandler(PlayPauseButton_MouseLeftButtonDown);
                PlayPauseButton.MouseLeftButtonUp += new MouseButtonEventHandler(PlayPauseButton_MouseLeftButtonUp);
                PlayPauseButton.MouseEnter += new MouseEventHandler(PlayPauseButton_MouseEnter);
                PlayPauseButton.MouseLeave += new MouseEventHandler(PlayPauseButton_MouseLeave);
            }

            //-Only if the FullScreenButton was found in Skinfile.
            if (FullScreenButton != null)
            {
                FullScreenButton.MouseEnter += new MouseEventHandler(FullScreenButton_MouseEnter);
                FullScreenButton.MouseLeave += new MouseEventHandler(FullScreenButton_MouseLeave);
                FullScreenButton.MouseLeftButtonDown += new MouseButtonEventHandler(FullScreenButton_MouseLeftButtonDown);
                FullScreenButton.MouseLeftButtonUp += new MouseButtonEventHandler(FullScreenButton_MouseLeftButtonUp);
            }

            //-Only if the PreviousButton was found in Skinfile.
            if (PreviousButton != null)
            {
                PreviousButton.MouseEnter += new MouseEventHandler(PreviousButton_MouseEnter);
                PreviousButton.MouseLeave += new MouseEventHandler(PreviousButton_MouseLeave);
                PreviousButton.MouseLeftButtonDown += new MouseButtonEventHandler(PreviousButton_MouseLeftButtonDown);
                PreviousButton.MouseLeftButtonUp += new MouseButtonEventHandler(PreviousButton_MouseLeftButtonUp);
            }

            //-Only if the NextButton was found in Skinfile.
            if (NextButton != null)
            {
                NextButton.MouseEnter += new MouseEventHandler(NextButton_MouseEnter);
                NextButton.MouseLeave += new MouseEventHandler(NextButton_MouseLeave);
                NextButton.MouseLeftButtonDown += new MouseButtonEventHandler(NextButton_MouseLeftButtonDown);
                NextButton.MouseLeftButtonUp += new MouseButtonEventHandler(NextButton_MouseLeftButtonUp);
            }

            //-Only if the PlayerControls was found in Skinfile.
            if (PlayerControls != null)
            {
                PlayerControls.MouseEnter += new MouseEventHandler(PlayerControls_MouseEnter);
                PlayerControls.MouseLeave += new MouseEventHandler(PlayerControls_MouseLeave);
            }

            //-Only if the GalleryButton was found in Skinfile.
            if (GalleryButton != null)
            {
                GalleryButton.MouseEnter += new MouseEventHandler(GalleryButton_MouseEnter);
                GalleryButton.MouseLeave += new MouseEventHandler(GalleryButton_MouseLeave);
                GalleryButton.MouseLeftButtonDown += new MouseButtonEventHandler(GalleryButton_MouseLeftButtonDown);
                GalleryButton.MouseLeftButtonUp += new MouseButtonEventHandler(GalleryButton_MouseLeftButtonUp);

                // Gallery, GalleryLeft and GalleryRight are wired only inside the GalleryButton
                // check. A skin without GalleryButton gets no gallery scrolling or auto-hide, even
                // if it defines those elements.
                if (Gallery != null)
                {
                    Gallery.MouseLeave += new MouseEventHandler(Gallery_MouseLeave);
                }

                if (GalleryLeft != null)
                {
                    GalleryLeft.MouseEnter += new MouseEventHandler(GalleryLeft_MouseEnter);
                    GalleryLeft.MouseLeave += new MouseEventHandler(GalleryLeft_MouseLeave);
                    GalleryLeft.MouseLeftButtonDown += new MouseButtonEventHandler(GalleryLeft_MouseLeftButtonDown);
                    GalleryLeft.MouseLeftButtonUp += new MouseButtonEventHandler(GalleryLeft_MouseLeftButtonUp);
                }

                if (GalleryRight != null)
                {
                    GalleryRight.MouseEnter += new MouseEventHandler(GalleryRight_MouseEnter);
                    GalleryRight.MouseLeave += new MouseEventHandler(GalleryRight_MouseLeave);
                    GalleryRight.MouseLeftButtonDown += new MouseButtonEventHandler(GalleryRight_MouseLeftButtonDown);
                    GalleryRight.MouseLeftButtonUp += new MouseButtonEventHandler(GalleryRight_MouseLeftButtonUp);
                }
            }

            //-Only if the CatalogButton was found in Skinfile.
            if (CatalogButton != null)
            {
                CatalogButton.MouseEnter += new MouseEventHandler(CatalogButton_MouseEnter);
                CatalogButton.MouseLeave += new MouseEventHandler(CatalogButton_MouseLeave);
                CatalogButton.MouseLeftButtonDown += new MouseButtonEventHandler(CatalogButton_MouseLeftButtonDown);
                CatalogButton.MouseLeftButtonUp += new MouseButtonEventHandler(CatalogButton_MouseLeftButtonUp);

                // As with the gallery, Catalog and its scroll buttons are wired only when the skin
                // has a CatalogButton.
                if (Catalog != null)
                {
                    Catalog.MouseLeave += new MouseEventHandler(Catalog_MouseLeave);
                }

                if (CatalogUpButton != null)
                {
                    CatalogUpButton.MouseEnter += new MouseEventHandler(CatalogUpButton_MouseEnter);
                    CatalogUpButton.MouseLeave += new MouseEventHandler(CatalogUpButton_MouseLeave);
                    CatalogUpButton.MouseLeftButtonDown += new MouseButtonEventHandler(CatalogUpButton_MouseLeftButtonDown);
                    CatalogUpButton.MouseLeftButtonUp += new MouseButtonEventHandler(CatalogUpButton_MouseLeftButtonUp);
                }

                if (CatalogDownButton != null)
                {
                    CatalogDownButton.MouseEnter += new MouseEventHandler(CatalogDownButton_MouseEnter);
                    CatalogDownButton.MouseLeave += new MouseEventHandler(CatalogDownButton_MouseLeave);
                    CatalogDownButton.MouseLeftButtonDown += new MouseButtonEventHandler(CatalogDownButton_MouseLeftButtonDown);
                    CatalogDownButton.MouseLeftButtonUp += new MouseButtonEventHandler(CatalogDownButton_MouseLeftButtonUp);
                }
            }

            if (CaptionClose != null)
            {
                CaptionClose.MouseEnter += new MouseEventHandler(CaptionClose_MouseEnter);
                CaptionClose.MouseLeave += new MouseEventHandler(CaptionClose_MouseLeave);
                CaptionClose.MouseLeftButtonDown += new MouseButtonEventHandler(CaptionClose_MouseLeftButtonDown);
            }

            if (CaptionArea != null)
            {
                CaptionArea.MouseEnter += new MouseEventHandler(CaptionArea_MouseEnter);
                CaptionArea.MouseLeave += new MouseEventHandler(CaptionArea_MouseLeave);
            }


            // Starts the catalog download on every WireUp. The catalog is built later, when the
            // download completes.
            GetCatalogXML();

            //Default the Visibility to be True unless otherwise set
            ShowCatalogButton = true;
            ShowGalleryButton = true;

            //Applies the visibility of the buttons.
            if (CatalogButton != null) { if (showcatalogbutton) { CatalogButton.Visibility = Visibility.Visible; } }
            if (GalleryButton != null) { if (showgallerybutton) { GalleryButton.Visibility = Visibility.Visible; } }

        }
        #endregion

        #region Caption

        //Sets up the caption to the value of whatever gets passed in
        private void SetCaption() {
            // Runs only when the skin has a CaptionText TextBlock; otherwise the string is kept
            // but not shown. It also sets CaptionArea's Opacity to 1, which is the value
            // CaptionArea_MouseEnter and the timer tick compare with 0, so a new caption counts as
            // shown.
            if (CaptionTextBlock != null)
            {
                CaptionTextBlock.Text = captionText.ToString();
                if (CaptionArea != null)
                {
                    CaptionArea.Opacity = 1;
                }
            }
        }
        #endregion

        #region PlaceHolder

        //Set up the Main Image (Front Canvas).
        private void SetPlaceHolder()
        {
            // Each target gets its own BitmapImage built from the same URI. The Image is made
            // opaque only when the ImageBrush exists too. A null source makes the Uri constructor
            // throw ArgumentNullException, and the asynchronous handler calls this only for a
            // non-empty source.
            if (PlaceholderImage != null)
            {
                Uri ph = new Uri(placeholderSource, UriKind.RelativeOrAbsolute);
                ImageSource imgSourcePH = new System.Windows.Media.Imaging.BitmapImage(ph);
                PlaceholderImage.Source = imgSourcePH;


                if (PlaceHolder != null) { PlaceholderImage.Opacity = 1; }

            }

            //Set up main Image Brush
            if (PlaceHolder != null)
            {
                Uri ph = new Uri(placeholderSource, UriKind.RelativeOrAbsolute);
                ImageSource imgSourcePH = new System.Windows.Media.Imaging.BitmapImage(ph);
                PlaceHolder.ImageSource = imgSourcePH;


                if (PlaceHolder != null) { PlaceHolder.Opacity = 1; }



            }
        }
        #endregion

        #region Catalog
        //BuildCatalog Builds the thumbnails from the set Catalog.xml
        private void BuildCatalog(XDocument CatalogXML)
        {
            // Expects a root Catalogs element holding Catalog elements. Each Catalog needs ID,
            // Caption, Text, Thumb and a Clips element of Clip elements, and each Clip needs
            // ThumbCaption, Image, Caption and Thumb. A missing child makes Element return null,
            // and the .Value read then throws NullReferenceException. A null document does
            // nothing.
            if (CatalogXML != null)
            {
                string CatalogID = string.Empty;
                double pos = 8;
                bool even = true;
                int i = 1;

                if (CatalogItemContainer != null)
                {
                    CatalogItemContainer.Children.Clear();
                    Canvas.SetTop(CatalogItemContainer, 0);

                    // XDocument.Elements yields only the root element, so a root not named
                    // Catalogs produces no catalogs and leaves the container empty.
                    var Catalogs =
                        from catalogs in
                            CatalogXML.Elements("Catalogs").Elements("Catalog")
                        select catalogs;

                    foreach (var c in Catalogs)
                    {
                        
                        CatalogID = c.Element("ID").Value.ToString();
                        // Clips are selected by matching ID against every catalog instead of being
                        // taken from c itself, so catalogs that share an ID each receive the clips
                        // of all of them.
                        var clips =
                            from clip in
                                (from catalog in
                                    CatalogXML.Elements("Catalogs").Elements("Catalog")
                                where catalog.Element("ID").Value == CatalogID
                                select catalog).Elements("Clips").Elements("Clip")
                            select clip;

                        // The array grows by one slot per clip and ends at the clip count. A
                        // catalog with no clips keeps its initial single slot, which holds null.
                        Canvas[] Clips = new Canvas[1];
                        int a = 0;
                        foreach (var c2 in clips)
                        {
                            // Each clip becomes a GalleryItemControl given this viewer. Its
                            // PlaceHolder and CaptionText are what the slide show later copies
                            // into PlaceHolderSource and CaptionText.
                            controls.GalleryItemControl CIC = new controls.GalleryItemControl(this);
                            CIC.Caption.Text = c2.Element("ThumbCaption").Value.ToString();
                            CIC.PlaceHolder = c2.Element("Image").Value.ToString();
                            CIC.CaptionText = c2.Element("Caption").Value.ToString();
                            Uri th = new Uri(c2.Element("Thumb").Value.ToString(), UriKind.RelativeOrAbsolute);
                            ImageSource IS = new System.Windows.Media.Imaging.BitmapImage(th);
                            CIC.ClipImage.Source = IS;
                            Array.Resize(ref Clips, a + 1);
                            Clips[a] = CIC;
                            a++;
                        }

                        
                        controls.CatalogItemControl CatalogItem = new controls.CatalogItemControl(this, Clips);

                        CatalogItem.CatalogItemCaption.Text = c.Element("Caption").Value.ToString();
                        CatalogItem.CatalogItemText.Text = c.Element("Text").Value.ToString();

                        Uri ch = new Uri(c.Element("Thumb").Value.ToString(), UriKind.RelativeOrAbsolute);
                        ImageSource imgSource = new System.Windows.Media.Imaging.BitmapImage(ch);
                        CatalogItem.CatalogItemImage.Source = imgSource;
                        if (CatalogItemContainer != null)
                        {
                            // Only the first catalog calls BuildGallery, before it is added to the
                            // container.
                            if (i == 1) { CatalogItem.BuildGallery(); }
                            CatalogItemContainer.Children.Add(CatalogItem);
                            // Items alternate between a column at Left 10 and one at Left 375, two
                            // per 118-high row, starting at Top 8. Only the right-hand item
                            // advances pos and sets Height one row beyond it, which the
                            // subtraction after the loop removes. With four items, Height becomes
                            // 244, then 362, and ends at 244. With three, the last item sits at
                            // Top 126 and Height ends at 126. With one, Height is never set here,
                            // so 118 comes off the skin's value.
                            if (!even)
                            {
                                Canvas.SetLeft(CatalogItem, 375);
                                Canvas.SetTop(CatalogItem, pos);
                                pos = pos + 118;
                                CatalogItemContainer.Height = pos + 118;
                            }
                            else
                            {
                                Canvas.SetLeft(CatalogItem, 10);
                                Canvas.SetTop(CatalogItem, pos);
                            }
                            i = i + 1;

                        }

                       
                        even = !even;
                    }
                    //Gets rid of the blank zero that shows after the last item. 
                    CatalogItemContainer.Height = CatalogItemContainer.Height - 118;
                }
            }
        }


        //Gets the xml to pass it over to the BuildCatalog method
        public void GetCatalogXML()
        {
            // Runs on every WireUp. The container is emptied at once so old items disappear while
            // the new file loads, and BuildCatalog empties it again before filling it.
            if (CatalogItemContainer != null)
            {
                CatalogItemContainer.Children.Clear();
                Canvas.SetTop(CatalogItemContainer, 0);
            }
            WebClient wc = new WebClient();
            wc.OpenReadCompleted += new OpenReadCompletedEventHandler(wc_OpenReadCompleted);
            // imagecatalog.xml is requested as a relative URI, and completion arrives in
            // wc_OpenReadCompleted.
            wc.OpenReadAsync(new Uri("imagecatalog.xml", UriKind.RelativeOrAbsolute));
        }

        //Execute after the XML for the catalog is retrieved.
        private void wc_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // A failed download is dropped silently, and the catalog stays empty.
            if (e.Error != null)
            {
                return;
            }

            // The document is fully parsed before the using block disposes the stream, so the
            // queued BuildCatalog only touches the in-memory XDocument. Dispatcher.BeginInvoke
            // runs it later on the control's UI thread. Malformed XML makes XDocument.Load throw
            // here.
            using (Stream s = e.Result)
            {
                var CatalogXML = XDocument.Load(s);

                if (CatalogXML != null)
                    Dispatcher.BeginInvoke(() => BuildCatalog(CatalogXML));
            }
        }
        #endregion

        //Hides specific controls that are associated with video.
        private void HideVideoControls()
        {
            //Main Media Element
            MediaElement VideoWindow = new MediaElement();
            // Each lookup collapses the named element if the skin has it and skips the name
            // otherwise. The locals CaptionArea and CatLoading hide the properties of the same
            // names, so those properties are not changed here. The local CaptionArea looks up
            // ClosedCaption, the same element as the lookup before it.
            VideoWindow = MainCanvas.FindName("VideoWindow") as MediaElement;
            if (VideoWindow != null) { VideoWindow.Visibility = Visibility.Collapsed; }

            //Mute Button
            Canvas MuteButton = new Canvas();
            MuteButton = MainCanvas.FindName("MuteButton") as Canvas;
            if (MuteButton != null) { MuteButton.Visibility = Visibility.Collapsed; }

            //Stop Button
            Canvas StopButton = new Canvas();
            StopButton = MainCanvas.FindName("StopButton") as Canvas;
            if (StopButton != null) { StopButton.Visibility = Visibility.Collapsed; }

            //Buffering
            Canvas Buffering = new Canvas();
            Buffering = MainCanvas.FindName("Buffering") as Canvas;
            if (Buffering != null) { Buffering.Visibility = Visibility.Collapsed; }

            //Buffering Area
            Canvas BufferingArea = new Canvas();
            BufferingArea = MainCanvas.FindName("BufferingArea") as Canvas;
            if (BufferingArea != null) { BufferingArea.Visibility = Visibility.Collapsed; }

            //Timeline and Thumb
            Canvas TimeLine = new Canvas();
            TimeLine = MainCanvas.FindName("TimeLine") as Canvas;
            if (TimeLine != null) { TimeLine.Visibility = Visibility.Collapsed; }

            Canvas TimeThumb = new Canvas();
            TimeThumb = MainCanvas.FindName("TimeThumb") as Canvas;
            if (TimeThumb != null) { TimeThumb.Visibility = Visibility.Collapsed; }

            Canvas TimeSlider = new Canvas();
            TimeSlider = MainCanvas.FindName("TimeSliderDetail") as Canvas;
            if (TimeSlider != null) { TimeSlider.Visibility = Visibility.Collapsed; }

            //Volume Slider and Buttons
            Canvas VolumeSlider = new Canvas();
            VolumeSlider = MainCanvas.FindName("VolumeSlider") as Canvas;
            if (VolumeSlider != null) { VolumeSlider.Visibility = Visibility.Collapsed; }

            Canvas VolumeThumb = new Canvas();
            VolumeThumb = MainCanvas.FindName("VolumeThumb") as Canvas;
            if (VolumeThumb != null) { VolumeThumb.Visibility = Visibility.Collapsed; }

            Canvas VolumeDownButton = new Canvas();
            VolumeDownButton = MainCanvas.FindName("VolumeDownButton") as Canvas;
            if (VolumeDownButton != null) { VolumeDownButton.Visibility = Visibility.Collapsed; }

            Canvas VolumeUpButton = new Canvas();
            VolumeUpButton = MainCanvas.FindName("VolumeUpButton") as Canvas;
            if (VolumeUpButton != null) { VolumeUpButton.Visibility = Visibility.Collapsed; }

            //Closed Caption Canvas and Button Holder
            Canvas ClosedCaption = new Canvas();
            ClosedCaption = MainCanvas.FindName("ClosedCaption") as Canvas;
            if (ClosedCaption != null) { ClosedCaption.Visibility = Visibility.Collapsed; }

            Canvas CaptionArea = new Canvas();
            CaptionArea = MainCanvas.FindName("ClosedCaption") as Canvas;
            if (CaptionArea != null) { CaptionArea.Visibility = Visibility.Collapsed; }

            Canvas CaptionButton = new Canvas();
            CaptionButton = MainCanvas.FindName("ClosedCaptionButton") as Canvas;
            if (CaptionButton != null) { CaptionButton.Visibility = Visibility.Collapsed; }

            Canvas VolumeHighlight = new Canvas();
            VolumeHighlight = MainCanvas.FindName("VolumeSlider_Highlight") as Canvas;
            if (VolumeHighlight != null) { VolumeHighlight.Visibility = Visibility.Collapsed; }

            //TextBlocks
            TextBlock Progress = new TextBlock();
            Progress = MainCanvas.FindName("DownloadProgressText") as TextBlock;
            if (Progress != null) { Progress.Visibility = Visibility.Collapsed; }

            TextBlock CurrentTime = new TextBlock();
            CurrentTime = MainCanvas.FindName("CurrentTimeText") as TextBlock;
            if (CurrentTime != null) { CurrentTime.Visibility = Visibility.Collapsed; }

            TextBlock TotalTime = new TextBlock();
            TotalTime = MainCanvas.FindName("TotalTimeText") as TextBlock;
            if (TotalTime != null) { TotalTime.Visibility = Visibility.Collapsed; }

            TextBlock Buffer = new TextBlock();
            Buffer = MainCanvas.FindName("BufferingText") as TextBlock;
            if (Buffer != null) { Buffer.Visibility = Visibility.Collapsed; }

            TextBlock CatLoading = new TextBlock();
            CatLoading = MainCanvas.FindName("CatLoading") as TextBlock;
            if (CatLoading != null) { CatLoading.Visibility = Visibility.Collapsed; }

            TextBlock ClosedCaptionText = new TextBlock();
            ClosedCaptionText = MainCanvas.FindName("ClosedCaptionText") as TextBlock;
            if (ClosedCaptionText != null) { ClosedCaptionText.Visibility = Visibility.Collapsed; }

            TextBlock Slash = new TextBlock();
            Slash = MainCanvas.FindName("Slash") as TextBlock;
            if (Slash != null) { Slash.Visibility = Visibility.Collapsed; }

            //Paths
            Path DownloadProgress = new Path();
            DownloadProgress = MainCanvas.FindName("DownloadProgressSlider") as Path;
            if (DownloadProgress != null) { DownloadProgress.Visibility = Visibility.Collapsed; }

            Path TimePath = new Path();
            TimePath = MainCanvas.FindName("TimePath") as Path;
            if (TimePath != null) { TimePath.Visibility = Visibility.Collapsed; }

            Path TimeHighlight = new Path();
            TimeHighlight = MainCanvas.FindName("TimeSlider_Highlight") as Path;
            if (TimeHighlight != null) { TimeHighlight.Visibility = Visibility.Collapsed; }

            Path VolumeHighlight2 = new Path();
            VolumeHighlight2 = MainCanvas.FindName("VolumeHighlight") as Path;
            if (VolumeHighlight2 != null) { VolumeHighlight2.Visibility = Visibility.Collapsed; }

            //Rectangle
            Rectangle TimeRectangle = new Rectangle();
            TimeRectangle = MainCanvas.FindName("TimeSlider") as Rectangle;
            if (TimeRectangle != null) { TimeRectangle.Visibility = Visibility.Collapsed; }
        }

        //Starts the Slide Show
        public void Play()
        {
            // Starting the timer does not change the picture at once; the first slide appears
            // after one Interval.
            if (!isPlaying)
            {
                //If the Symbols exist, Hide the Playsymbol and Show the Pausesymbol.
                if (PlaySymbol_Hide != null) { PlaySymbol_Hide.Begin(); }
                if (PauseSymbol_Show != null) { PauseSymbol_Show.Begin(); }
                SlideTimer.Start();
                isPaused = false;
                isPlaying = true;
            }
        }

        //Pauses the Slide Show
        public void Pause()
        {
            if (!isPaused)
            {
                //If the Symbols exist, Show the Playsymbol and Hide the Pausesymbol.
                if (PlaySymbol_Show != null) { PlaySymbol_Show.Begin(); }
                if (PauseSymbol_Hide != null) { PauseSymbol_Hide.Begin(); }
                // Pausing makes CaptionArea visible, and Play does not hide it again.
                if (CaptionArea != null) { CaptionArea.Visibility = Visibility.Visible; }
                SlideTimer.Stop();
                isPaused = true;
                isPlaying = false;
            }
        }

        //Sets the Playpausestate.
        private void SetPlayPauseState()
        {
            // The choice rests on isPlaying alone, so before the first Play the press always
            // plays.
            if (isPlaying)
            {
                Pause();
            }
            else
            {
                Play();
            }
        }

        private void InitializeVisualElements()
        {
            // Looks up each named element of the skin. A name the skin lacks leaves its property
            // null, and WireUp and every handler check for that. The skin's CaptionText element is
            // a TextBlock, separate from the CaptionText string property.
            PlayerControls = MainCanvas.FindName("PlayerControls") as Canvas;
            FullScreenButton = MainCanvas.FindName("FullScreenButton") as Canvas;
            NextButton = MainCanvas.FindName("NextButton") as Canvas;
            PreviousButton = MainCanvas.FindName("PreviousButton") as Canvas;
            PlayPauseButton = MainCanvas.FindName("PlayPauseButton") as Canvas;
            PlaceholderImage = MainCanvas.FindName("PlaceholderImage") as Image;
            PlaceHolder = MainCanvas.FindName("PlaceHolder") as ImageBrush;
            GalleryButton = MainCanvas.FindName("GalleryButton") as Canvas;
            CatalogButton = MainCanvas.FindName("CatalogButton") as Canvas;
            Gallery = MainCanvas.FindName("Gallery") as Canvas;
            GalleryItemContainer = MainCanvas.FindName("GalleryItemContainer") as Canvas;
            GalleryLeft = MainCanvas.FindName("GalleryLeft") as Path;
            GalleryRight = MainCanvas.FindName("GalleryRight") as Path;
            Catalog = MainCanvas.FindName("Catalog") as Canvas;
            CatalogItemContainer = MainCanvas.FindName("CatalogItemContainer") as Canvas;
            CatalogUpButton = MainCanvas.FindName("CatalogUpButton") as Canvas;
            CatalogDownButton = MainCanvas.FindName("CatalogDownButton") as Canvas;
            CaptionTextBlock = MainCanvas.FindName("CaptionText") as TextBlock;
            CaptionArea = MainCanvas.FindName("CaptionArea") as Canvas;
            CaptionClose = MainCanvas.FindName("CaptionClose") as Canvas;

            // Collapses the video-related parts, then starts PlayerControls_Enter, which
            // InitializeAnimationElements must already have found.
            HideVideoControls();
            //Start the Playercontrols.
            if (PlayerControls_Enter != null)
            {
                PlayerControls_Enter.Begin();
            }
        }

        private void InitializeAnimationElements()
        {
            //Timing for the Animations.
            PlayerControls_Enter = MainCanvas.FindName("PlayerControls_MouseEnter") as Storyboard;
            PlayerControls_Leave = MainCanvas.FindName("PlayerControls_MouseLeave") as Storyboard;
            PlayPauseButton_Enter = MainCanvas.FindName("PlayPauseButton_MouseEnter") as Storyboard;
            PlayPauseButton_Leave = MainCanvas.FindName("PlayPauseButton_MouseLeave") as Storyboard;
            PlayPauseButton_Down = MainCanvas.FindName("PlayPauseButton_MouseDown") as Storyboard;
            PlayPauseButton_Up = MainCanvas.FindName("PlayPauseButton_MouseUp") as Storyboard;
            PlaySymbol_Show = MainCanvas.FindName("PlaySymbol_Show") as Storyboard;
            PlaySymbol_Hide = MainCanvas.FindName("PlaySymbol_Hide") as Storyboard;
            PauseSymbol_Show = MainCanvas.FindName("PauseSymbol_Show") as Storyboard;
            PauseSymbol_Hide = MainCanvas.FindName("PauseSymbol_Hide") as Storyboard;
            FullScreenButton_Enter = MainCanvas.FindName("FullScreenButton_MouseEnter") as Storyboard;
            FullScreenButton_Leave = MainCanvas.FindName("FullScreenButton_MouseLeave") as Storyboard;
            FullScreenButton_Down = MainCanvas.FindName("FullScreenButton_MouseDown") as Storyboard;
            FullScreenButton_Up = MainCanvas.FindName("FullScreenButton_MouseUp") as Storyboard;
            PreviousButton_Enter = MainCanvas.FindName("PreviousButton_MouseEnter") as Storyboard;
            PreviousButton_Leave = MainCanvas.FindName("PreviousButton_MouseLeave") as Storyboard;
            PreviousButton_Down = MainCanvas.FindName("PreviousButton_MouseDown") as Storyboard;
            PreviousButton_Up = MainCanvas.FindName("PreviousButton_MouseUp") as Storyboard;
            NextButton_Enter = MainCanvas.FindName("NextButton_MouseEnter") as Storyboard;
            NextButton_Leave = MainCanvas.FindName("NextButton_MouseLeave") as Storyboard;
            NextButton_Down = MainCanvas.FindName("NextButton_MouseDown") as Storyboard;
            NextButton_Up = MainCanvas.FindName("NextButton_MouseUp") as Storyboard;
            CatalogButton_Enter = MainCanvas.FindName("CatalogButton_MouseEnter") as Storyboard;
            CatalogButton_Leave = MainCanvas.FindName("CatalogButton_MouseLeave") as Storyboard;
            CatalogButton_Up = MainCanvas.FindName("CatalogButton_MouseUp") as Storyboard;
            CatalogButton_Down = MainCanvas.FindName("CatalogButton_MouseDown") as Storyboard;
            CatalogUpButton_Up = MainCanvas.FindName("CatalogUpButton_MouseUp") as Storyboard;
            CatalogUpButton_Down = MainCanvas.FindName("CatalogUpButton_MouseDown") as Storyboard;
            CatalogDownButton_Up = MainCanvas.FindName("CatalogDownButton_MouseUp") as Storyboard;
            CatalogDownButton_Down = MainCanvas.FindName("CatalogDownButton_MouseDown") as Storyboard;
            CatalogUpButton_Enter = MainCanvas.FindName("CatalogUpButton_MouseEnter") as Storyboard;
            CatalogUpButton_Leave = MainCanvas.FindName("CatalogUpButton_MouseLeave") as Storyboard;
            CatalogDownButton_Enter = MainCanvas.FindName("CatalogDownButton_MouseEnter") as Storyboard;
            CatalogDownButton_Leave = MainCanvas.FindName("CatalogDownButton_MouseLeave") as Storyboard;
            GalleryButton_Enter = MainCanvas.FindName("GalleryButton_MouseEnter") as Storyboard;
            GalleryButton_Leave = MainCanvas.FindName("GalleryButton_MouseLeave") as Storyboard;
            GalleryLeft_Enter = MainCanvas.FindName("GalleryLeft_MouseEnter") as Storyboard;
            GalleryLeft_Leave = MainCanvas.FindName("GalleryLeft_MouseLeave") as Storyboard;
            GalleryRight_Enter = MainCanvas.FindName("GalleryRight_MouseEnter") as Storyboard;
            GalleryRight_Leave = MainCanvas.FindName("GalleryRight_MouseLeave") as Storyboard;
            GalleryLeft_Up = MainCanvas.FindName("GalleryLeft_MouseUp") as Storyboard;
            GalleryLeft_Down = MainCanvas.FindName("GalleryLeft_MouseDown") as Storyboard;
            GalleryRight_Up = MainCanvas.FindName("GalleryRight_MouseUp") as Storyboard;
            GalleryRight_Down = MainCanvas.FindName("GalleryRight_MouseDown") as Storyboard;
            GalleryButton_Up = MainCanvas.FindName("GalleryButton_MouseUp") as Storyboard;
            GalleryButton_Down = MainCanvas.FindName("GalleryButton_MouseDown") as Storyboard;
            // RootTransform is the ScaleTransform that SetScale writes to resize the whole skin.
            SkinScale = MainCanvas.FindName("RootTransform") as ScaleTransform;
            ImageFade_In = MainCanvas.FindName("ImageFade_In") as Storyboard;
            ImageFade_Out = MainCanvas.FindName("ImageFade_Out") as Storyboard;
            Caption_Hide = MainCanvas.FindName("Caption_Hide") as Storyboard;
            Caption_Show = MainCanvas.FindName("Caption_Show") as Storyboard;
            CaptionClose_Enter = MainCanvas.FindName("CaptionClose_MouseOver") as Storyboard;
            CaptionClose_Leave = MainCanvas.FindName("CaptionClose_MouseLeave") as Storyboard;
        }

        #region Skin Control
        /// <summary>
        /// Obtains the Skin File.
        /// </summary>
        private void GetSkin()
        {

            // User-defined skins are downloaded as strings: local ones with a relative URI and
            // remote ones with an absolute URI. A string of the wrong kind makes the Uri
            // constructor throw UriFormatException. The download starts only if UserDefinedSkin
            // also equals one of the two switch literals. Any other skin is read synchronously
            // from an application resource.
            if (UserDefinedSkin == MediaPlayerSkin.UserdefinedLocal || UserDefinedSkin == MediaPlayerSkin.UserdefinedRemote)
            {
                WebClient SkinClient = new WebClient();
                SkinClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(SkinClient_DownloadStringCompleted);
                switch (UserDefinedSkin)
                {
                    case "userdefinedlocal":
                        {
                            SkinClient.DownloadStringAsync(new Uri(skinSource, UriKind.Relative));
                        }
                        break;
                    case "userdefinedremote":
                        {
                            SkinClient.DownloadStringAsync(new Uri(skinSource, UriKind.Absolute));
                        }
                        break;
                }
            }
            else
            {
                // The relative name is resolved with Application.GetResourceStream, so the skin
                // must be packaged with the application. The text is read in full before the
                // reader is closed.
                StreamResourceInfo SkinInfo = Application.GetResourceStream(new Uri(skinSource, UriKind.Relative));
                TextReader tr = new StreamReader(SkinInfo.Stream);
                ControlXaml = tr.ReadToEnd();
                tr.Close();
                // Only CRLF pairs are removed before parsing. The skin's root must be a Canvas,
                // because the as cast turns any other root into null. The parsed Canvas becomes
                // this control's child, and every later FindName searches it.
                MainCanvas = XamlReader.Load(ControlXaml.Replace("\r\n", "")) as Canvas;
                this.Children.Add(MainCanvas);
            }
        }

        //Checks to see if the call was made or if an error has happened.
        private bool IsAsyncCallOk(AsyncCompletedEventArgs args)
        {
            // True exactly when the completed operation reported no Error.
            return (args.Error == null) ? true : false;
        }

        void SkinClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // On success the handler does what the synchronous constructors do, in the same order.
            // It then clears SkinAsync and applies the values the setters only stored meanwhile:
            // the scale always, the placeholder and caption only when non-empty.
            if (IsAsyncCallOk(e))
            {
                StringReader sr = new StringReader(e.Result);
                ControlXaml = sr.ReadToEnd();
                MainCanvas = XamlReader.Load(ControlXaml.Replace("\r\n", "")) as Canvas;
                this.Children.Add(MainCanvas);
                InitializeAnimationElements();
                InitializeVisualElements();
                WireUp();
                SkinAsync = false;
                SetScale();
                if (placeholderSource != null && placeholderSource != string.Empty)
                {
                    SetPlaceHolder();
                }
                if (captionText != null && captionText != string.Empty)
                {
                    SetCaption();
                }
            }
            else
            {
                // On failure a message TextBlock is parsed from inline XAML and added at Left 10,
                // Top 25. No skin elements, timer or handlers exist afterwards, and SkinAsync
                // stays true, so later setters keep only storing their values.
                string failedtextxaml = "<TextBlock xmlns='http://schemas.microsoft.com/client/2007' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' ";
                failedtextxaml += "Canvas.Left='10' Canvas.Top='25' Text='S K I N  F A I L E D  T O  L O A D' Foreground='Gold' FontSize='14' ";
                failedtextxaml += "FontWeight='Bold' FontFamily='Arial' FontStyle='Italic'/>";
                TextBlock t = XamlReader.Load(failedtextxaml) as TextBlock;
                this.Children.Add(t);
            }
        }

        #endregion

        //Changes the size based upon the path the Skin is attached to in order to fit design properly.
        private void SetScale()
        {

            string SkinPathName = string.Empty;
            double factorH;
            double factorV;

            // A user-defined local skin is matched by its whole path in lower case, so only a bare
            // file name such as mediaplayercs.xaml reaches a named case.
            switch (UserDefinedSkin)
            {
                case "userdefinedlocal":
                    SkinPathName = skinSource.ToLower();
                    break;
                default:
                    // Every skin other than a user-defined local one skips the first 45 characters
                    // of skinSource and matches the rest case-sensitively. A source shorter than
                    // 45 characters makes Substring throw ArgumentOutOfRangeException.
                    SkinPathName = skinSource.Substring(45);
                    break;
            }

            factorH = 0.00157;
            factorV = 0.00209;

            // Picks the factors that turn ScaleWidth and ScaleHeight into ScaleX and ScaleY. For
            // an 800 by 600 control, mediaplayercs, seagreencs and professional give 800 × 0.00125
            // = 1.0 and 600 × 0.00166 = 0.996. Quicksilver gives 1.44 and 1.914, and any other
            // name gives 1.256 and 1.254.
            switch (SkinPathName)
            {
                case "mediaplayercs.xaml":
                    factorH = 0.00125;
                    factorV = 0.00166;
                    break;
                case "seagreencs.xaml":
                    factorH = 0.00125;
                    factorV = 0.00166;
                    break;
                case "professional.xaml":
                    factorH = 0.00125;
                    factorV = 0.00166;
                    break;
                case "quicksilver.xaml":
                    factorH = 0.0018;
                    factorV = 0.00319;
                    break;
                default:
                    factorH = 0.00157;
                    factorV = 0.00209;
                    break;
            }


            //Changes the size based upon the path the Skin is attached to in order to fit design properly.
            if (SkinScale != null) { SkinScale.ScaleX = (this.ScaleWidth * factorH); SkinScale.ScaleY = (this.ScaleHeight * factorV); }
        }


        /// <summary>
        /// //Defaults the Skin into Full Screen mode.
        /// </summary>
        private void FullScreenVideo()
        {
            // Saves the windowed size before overwriting it, so RestoreFullScreenVideo can put it
            // back. Each assignment runs SetScale through the setters.
            BeforeFullScreenWidth = ScaleWidth;
            BeforeFullScreenHeight = ScaleHeight;
            double newWidth = (double)ImageViewerCS.Screen.GetProperty("width");
            double newHeight = (double)ImageViewerCS.Screen.GetProperty("height");
            this.ScaleWidth = newWidth;
            this.ScaleHeight = newHeight;
        }
        /// <summary>
        /// /Restores the Media Player back to its original state out of Full Screen mode.
        /// </summary>
        private void RestoreFullScreenVideo()
        {
            // Reapplies the windowed size through the setters, which rescale the skin again.
            this.ScaleWidth = BeforeFullScreenWidth;
            this.ScaleHeight = BeforeFullScreenHeight;
        }

        public void BuildSlideShow()
        {
            // Takes the GalleryItemControl children of GalleryItemContainer in child order,
            // ignoring other children, and restarts at index 0. It must be called once the
            // container holds the gallery items, and calling it again after the gallery changes
            // rebuilds the list. GalleryItemContainer is read without a null check, so the skin
            // must define it.
            Slides = new List<controls.GalleryItemControl>();
            foreach (controls.GalleryItemControl gic in GalleryItemContainer.Children.OfType<controls.GalleryItemControl>().ToList())
            {
                Slides.Add(gic);
            }
            SlideCount = Slides.Count;
            CurrentSlide = 0;
        }

    }//end ImageViewer
}//end namespace
