/*
 * Drives a skinnable Canvas media player. Property setters store a value and push it into the skin
 * at once. The constructors take the skin either from the page's init parameters or from their
 * arguments. Once the skin's elements are found, WireUp attaches mouse handlers only to the
 * elements that exist, and each handler plays its storyboard, if the skin has one, before acting
 * on the player. All playback goes through VideoWindow, which SetPlayerType points at either the
 * smooth streaming element or the plain MediaElement. A 500 ms DispatcherTimer reads its position
 * to move the time text, thumb and highlight.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

using System.Windows.Browser;
using Microsoft.Web.Media.SmoothStreaming;
using System;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using eldevia.silverlight.controls.classes;

namespace eldevia.silverlight.controls
{
    public partial class MediaPlayerCS : Canvas
    {
        #region Properties

        //ScaleWidth
        public double ScaleWidth
        {
            get { return scaleWidth; }
            set
            {
                // The width is stored and applied to the Canvas before SetScale runs, so SetScale
                // sees the new size. In the six-argument constructor SetScale runs here and again
                // after ScaleHeight; the first time, the height still has its earlier value.
                scaleWidth = value;
                this.Width = scaleWidth;
                SetScale();
            }
        }

        //ScaleHeight
        public double ScaleHeight
        {
            get { return scaleHeight; }
            set
            {
                // Same order as ScaleWidth: the field, then the Canvas Height, then SetScale.
                scaleHeight = value;
                this.Height = scaleHeight;
                SetScale();
            }
        }

        //SkinSource
        string SkinSource
        {
            get { return skinSource; }
            set
            {
                // The value must not be null, since Contains is called on it. A skin path with
                // ';component/' keeps UserDefinedSkin unchanged. Any other absolute, well-formed
                // address gives UserdefinedRemote, and a relative path such as 'skins/dark.xaml'
                // gives UserdefinedLocal.
                skinSource = value;
                // A skin outside the application's resources is a user skin and is downloaded.
                if (!skinSource.Contains(";component/"))
                    UserDefinedSkin = Uri.IsWellFormedUriString(skinSource, UriKind.Absolute) ? MediaPlayerSkin.UserdefinedRemote : MediaPlayerSkin.UserdefinedLocal;
                // GetSkin runs last, so UserDefinedSkin is already decided. It runs on every
                // assignment, even when the same string is set again.
                GetSkin();
            }
        }

        //PlaceHolderSource
        public string PlaceHolderSource
        {
            get { return placeholderSource; }
            set
            {
                placeholderSource = value;
                // SetPlaceHolder runs on every assignment, after the field is updated, including
                // when the same value is set again.
                SetPlaceHolder();
            }
        }

        //Caption
        public string CaptionText
        {
            get { return captionText; }
            set
            {
                captionText = value;
                // SetCaption runs on every assignment, after the field is updated.
                SetCaption();
            }
        }

        //VideoSource
        public string VideoSource
        {
            // Returns the text exactly as it was assigned (OriginalString), or null before any
            // source has been set.
            get { return (videoSourceUri == null) ? null : videoSourceUri.OriginalString; }
            set
            {
                // The string is parsed as relative or absolute, so a path like 'media/clip.wmv' is
                // accepted. A null value is rejected by the Uri constructor with an exception.
                videoSourceUri = new Uri(value, UriKind.RelativeOrAbsolute);
                // Before the skin is loaded the source is kept and applied by the download handler.
                if (MainCanvas != null)
                {
                    // A '.ism/' segment marks a smooth streaming manifest: 'video.ism/Manifest'
                    // picks the SSME element and 'clip.wmv' picks the plain one. The player type
                    // is chosen before the source is assigned, so the source lands on the element
                    // that will play it. SetAutoPlay is called between the switch and the
                    // assignment.
                    SetPlayerType(value.Contains(".ism/") ? PlayerTypes.SSME : PlayerTypes.StandardME);
                    SetAutoPlay();
                    // The two elements take the address through different properties:
                    // SmoothStreamingSource for the smooth streaming element and Source for the
                    // plain one.
                    if (VideoWindow is SmoothStreamingMediaElement) { VideoWindow.SmoothStreamingSource = videoSourceUri; }
                    else { VideoWindow.Source = videoSourceUri; }
                }
            }
        }

        //AutoPlay
        public bool AutoPlay
        {
            get { return autoPlay; }
            set
            {
                autoPlay = value;
                // SetAutoPlay runs on every assignment, after the field is updated.
                SetAutoPlay();
            }
        }

        public bool isClosedCaption { get; set; }
        public bool isStream { get; set; }
        /// <summary>
        /// Read by TimeSlider_MouseLeftButtonDown: when isScrubbable is false a click on the slider
        /// does nothing, and PauseWhenSeeking pauses playback before the jump.
        /// </summary>
        public bool PauseWhenSeeking { get; set; }
        public bool isScrubbable { get; set; }
        /// <summary>
        /// Created in both constructors before any setup, because WireUp sets its interval and adds
        /// the Tick handler to it.
        /// </summary>
        public DispatcherTimer TimeUpdater { get; set; }
        /// <summary>
        /// Declared dynamic so the same calls (Play, Position, Volume, CurrentState) work on both
        /// the SmoothStreamingMediaElement and the MediaElement. Members are looked up at run time,
        /// so a wrong name fails only when that line runs. It is null until SetPlayerType runs, and
        /// becomes null if the skin lacks the chosen element.
        /// </summary>
        public dynamic VideoWindow { get; set; }

        #endregion

        #region Constructor

        //An empty container unless the page's init parameters name a skin: then it is the
        //embeddable player of GetEmbeddedCode and takes its skin and size from the page.
        public MediaPlayerCS()
        {
            CurrentMember = new Members();
            // TimeUpdater must exist before WireUp, which subscribes to its Tick event.
            TimeUpdater = new DispatcherTimer();
            // Both checks are needed because InitParams can be null. A page without 'MediaSkin'
            // leaves the control empty, with no VideoWindow chosen and no handlers attached.
            if (Application.Current.Host.InitParams != null && Application.Current.Host.InitParams.ContainsKey("MediaSkin"))
            {
                CanFullScreen = true;
                LoadDefault = true;
                MediaParams = Application.Current.Host.InitParams;
                ProcessParameters(true);
                // Setup happens here only when a built-in skin has produced MainCanvas; with a
                // user skin, UserDefinedSkin is set and setup waits for the download. The elements
                // are found before WireUp so it has something to attach handlers to. SetAutoPlay
                // and SetScale follow WireUp, which has already made StandardME the VideoWindow.
                if (UserDefinedSkin == null && MainCanvas != null)
                {
                    InitializeAnimationElements();
                    InitializeVisualElements();
                    WireUp();
                    SetAutoPlay();
                    SetScale();
                }
            }
        }

        //A built-in skin is set up at once; a user skin finishes in the download handler.
        public MediaPlayerCS(string skin, bool canFullScreen, bool loadDefault, double width, double height, bool isSharePoint)
        {
            CurrentMember = new Members();
            TimeUpdater = new DispatcherTimer();
            CanFullScreen = canFullScreen;
            LoadDefault = loadDefault;
            this.isSharePoint = isSharePoint;
            // The flags are set before SkinSource, because its setter starts GetSkin and decides
            // UserDefinedSkin, which the check below reads.
            SkinSource = skin;
            if (UserDefinedSkin == null)
            {
                InitializeAnimationElements();
                InitializeVisualElements();
                WireUp();
            }
            // The size is set last, after GetSkin has started. For a user skin the download may
            // still be running when SetScale is called.
            ScaleWidth = width;
            ScaleHeight = height;
        }
        #endregion

        #region Timer

        //The tick event that keeps the time display and the time slider up to date.
        private void TimeUpdater_Tick(object sender, EventArgs e)
        {
            // VideoWindow is read without a null check, so the timer must only tick after
            // SetPlayerType has chosen an element.
            TimeSpan position = VideoWindow.Position;
            // Each part is padded to two digits, so a position of 1 h 5 min 7 s shows '01:05:07'.
            // The time text and the balloon get the same string, each only if the skin has it.
            string time = string.Format("{0:00}:{1:00}:{2:00}", position.Hours, position.Minutes, position.Seconds);
            if (CurrentTimeText != null) { CurrentTimeText.Text = time; }
            if (TextTimeBalloon != null) { TextTimeBalloon.Text = time; }

            // The duration is 0 while the media has no known length. In that case the thumb and
            // highlight are skipped, so nothing is divided by zero, but the time text above is
            // still updated.
            double duration = VideoWindow.NaturalDuration.HasTimeSpan ? VideoWindow.NaturalDuration.TimeSpan.TotalMilliseconds : 0;
            if (duration > 0)
            {
                // The thumb moves linearly between TimeThumbLeft and TimeThumbMaxLeft. With 10 and
                // 210, a point 30 s into a 120 s video gives 10 + 200 × 30000 / 120000 = 60. The
                // highlight grows the same way from 0 to TimeSlider_HighlightWidth, so a 200 px
                // width gives 50 px.
                if (TimeThumb != null) { Canvas.SetLeft(TimeThumb, TimeThumbLeft + ((TimeThumbMaxLeft - TimeThumbLeft) * position.TotalMilliseconds / duration)); }
                if (TimeSlider_Highlight != null) { TimeSlider_Highlight.Width = TimeSlider_HighlightWidth * position.TotalMilliseconds / duration; }
            }
        }

        #endregion

        #region Player Controls

        //Mouse Leave events to let the controls fade away.
        private void PlayerControls_MouseLeave(object sender, MouseEventArgs e)
        {
            // Like every hover and press handler here, the storyboard is optional: a skin without
            // it simply shows no animation.
            if (PlayerControls_Leave != null) { PlayerControls_Leave.Begin(); }
        }

        //Mouse Enter events to bring the controls back.
        private void PlayerControls_MouseEnter(object sender, MouseEventArgs e)
        {
            if (PlayerControls_Enter != null) { PlayerControls_Enter.Begin(); }
        }

        //Main Event Handler for FullScreenButton
        private void Content_FullScreenChanged(object sender, EventArgs e)
        {
            // The state is read after the change. Leaving full screen in any way raises this event
            // too, so RestoreFullScreenVideo also runs then.
            if (Application.Current.Host.Content.IsFullScreen)
                FullScreenVideo();
            else
                RestoreFullScreenVideo();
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
            // This only toggles the host's full-screen flag; the resizing happens in
            // Content_FullScreenChanged. Silverlight permits entering full screen only from a
            // user-initiated handler such as this one.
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
            // SetPlayPauseState decides from the element's current state whether this press plays
            // or pauses.
            SetPlayPauseState();
        }

        //Mouse Leave Stop
        private void StopButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (StopButton_Leave != null) { StopButton_Leave.Begin(); }
        }

        //Mouse Up Stop
        private void StopButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (StopButton_Up != null) { StopButton_Up.Begin(); }
        }

        //Mouse Enter Stop
        private void StopButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (StopButton_Enter != null) { StopButton_Enter.Begin(); }
        }

        //Mouse Down Stop
        private void StopButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (StopButton_Down != null) { StopButton_Down.Begin(); }
            Stop();
        }

        //Mouse Leave Mute
        private void MuteButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (MuteButton_Leave != null) { MuteButton_Leave.Begin(); }
        }

        //Mouse Up Mute
        private void MuteButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (MuteButton_Up != null) { MuteButton_Up.Begin(); }
        }

        //Mouse Enter Mute
        private void MuteButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (MuteButton_Enter != null) { MuteButton_Enter.Begin(); }
        }

        //Mouse Down Mute
        private void MuteButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MuteButton_Down != null) { MuteButton_Down.Begin(); }
            // The mute flag is toggled first, then the new value picks which icon to hide and
            // which to show: muting hides MuteOff and shows MuteOn.
            VideoWindow.IsMuted = !VideoWindow.IsMuted;
            if (VideoWindow.IsMuted)
            {
                if (MuteOff_Hide != null) { MuteOff_Hide.Begin(); }
                if (MuteOn_Show != null) { MuteOn_Show.Begin(); }
            }
            else
            {
                if (MuteOn_Hide != null) { MuteOn_Hide.Begin(); }
                if (MuteOff_Show != null) { MuteOff_Show.Begin(); }
            }
        }

        //Mouse Leave VolumeUp
        private void VolumeUpButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (VolumeUpButton_Leave != null) { VolumeUpButton_Leave.Begin(); }
        }

        //Mouse Up VolumeUp
        private void VolumeUpButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (VolumeUpButton_Up != null) { VolumeUpButton_Up.Begin(); }
        }

        //Mouse Enter VolumeUp
        private void VolumeUpButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (VolumeUpButton_Enter != null) { VolumeUpButton_Enter.Begin(); }
        }

        //Mouse Down VolumeUp
        private void VolumeUpButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (VolumeUpButton_Down != null) { VolumeUpButton_Down.Begin(); }
            // Volume rises in steps of 0.1. SetVolume clamps the result, so a press at 0.95 gives
            // 1.0, not 1.05.
            SetVolume(VideoWindow.Volume + 0.1);
        }

        //Mouse Leave VolumeDown
        private void VolumeDownButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (VolumeDownButton_Leave != null) { VolumeDownButton_Leave.Begin(); }
        }

        //Mouse Up VolumeDown
        private void VolumeDownButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (VolumeDownButton_Up != null) { VolumeDownButton_Up.Begin(); }
        }

        //Mouse Enter VolumeDown
        private void VolumeDownButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (VolumeDownButton_Enter != null) { VolumeDownButton_Enter.Begin(); }
        }

        //Mouse Down VolumeDown
        private void VolumeDownButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (VolumeDownButton_Down != null) { VolumeDownButton_Down.Begin(); }
            // A press at 0.05 gives 0 after clamping, never a negative volume.
            SetVolume(VideoWindow.Volume - 0.1);
        }

        //Mouse Down TimeSlider - seeks to the point clicked.
        private void TimeSlider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Seeking needs a known duration to turn the click position into a time. Without one,
            // or when isScrubbable is false, the click is ignored.
            if (isScrubbable && VideoWindow.NaturalDuration.HasTimeSpan)
            {
                if (PauseWhenSeeking) { Pause(); }
                // The click's X within TimeSlider is taken as a fraction of TimeSliderWidth. For
                // example, X = 75 on a 300 px slider of a 120 s video seeks to 120000 × 75 / 300 =
                // 30000 ms.
                VideoWindow.Position = TimeSpan.FromMilliseconds(VideoWindow.NaturalDuration.TimeSpan.TotalMilliseconds * e.GetPosition(TimeSlider).X / TimeSliderWidth);
                // Calling the tick handler at once moves the thumb and time text to the new
                // position, instead of waiting up to 500 ms for the timer.
                TimeUpdater_Tick(this, EventArgs.Empty);
            }
        }

        //Mouse Down ExpandButton
        private void ExpandButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ExpandShrink();
        }

        //Mouse Leave Menu
        private void TopMenu_MouseLeave(object sender, MouseEventArgs e)
        {
            SetMenuAreas();
        }

        //Mouse Leave EmbedButton
        private void EmbedButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (EmbedMouse_Leave != null) { EmbedMouse_Leave.Begin(); }
        }

        //Mouse Enter EmbedButton
        private void EmbedButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (EmbedMouse_Enter != null) { EmbedMouse_Enter.Begin(); }
        }

        //Mouse Down EmbedButton - fills the link and the embed code.
        private void EmbedButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (EmbedArea_Enter != null) { EmbedArea_Enter.Begin(); }
            if (URLText != null) { URLText.Text = GetLinkURI(); }
            // Both texts are refilled on each press, so the embed code uses the player's size at
            // that moment; a ScaleWidth of 640 is written as "640".
            if (EMBText != null) { EMBText.Text = GetEmbeddedCode(ScaleWidth.ToString(), ScaleHeight.ToString()); }
        }

        private void GalleryButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (GalleryButton_Up != null) { GalleryButton_Up.Begin(); }
        }

        private void GalleryButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (GalleryButton_Down != null) { GalleryButton_Down.Begin(); }

            if (Gallery != null)
            {
                // Each press toggles the gallery between Collapsed and Visible. Gallery_MouseLeave
                // also collapses it when the pointer leaves the panel.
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
            if (GalleryItemContainer != null)
            {
                // The container's left offset is zero or negative, so negating it gives how far it
                // has scrolled: Left = -672 means i = 672.
                double i = Canvas.GetLeft(GalleryItemContainer) * -1;
                // 672 px is the page step, and a container no wider than one step never scrolls.
                if (this.GalleryItemContainer.Width > 672)
                {
                    if (this.GalleryItemContainer.Width > i)
                    {
                        // Paging stops when no content lies past the next page. A 2000 px
                        // container at i = 672 moves to Left = -1344; at i = 1344 the test 2000 <=
                        // 2016 returns without moving.
                        if (this.GalleryItemContainer.Width <= (i + 672))
                        {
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
                double i = Canvas.GetLeft(GalleryItemContainer) * -1;
                if (this.GalleryItemContainer.Width > 672)
                {
                    // Moves back one 672 px page, for example from Left = -1344 to -672. At i = 0
                    // it is already at the start and stays there.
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
                // The same paging as the gallery but vertical: i is how far the list has moved up.
                // This button moves the list back down by 354 px, for example from Top = -708 to
                // -354, and does nothing at i = 0.
                double i = Canvas.GetTop(CatalogItemContainer) * -1;
                // The container must be taller than 362 px before any paging happens.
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
                double i = Canvas.GetTop(CatalogItemContainer) * -1;
                if (this.CatalogItemContainer.Height > 362)
                {
                    if (this.CatalogItemContainer.Height > i)
                    {
                        // Moves the list up one 354 px step while content remains. A 1000 px list
                        // goes from Top 0 to -354, then to -708; at i = 708 the test 1000 <= 1070
                        // returns without moving.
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

        //The smooth stream's tracks are known once it is opened, so the bitrate graph is built then.
        private void SSME_MediaOpened(object sender, RoutedEventArgs e)
        {
            if (SSGraphContainer != null)
            {
                // A new graph replaces any earlier one each time a stream opens, and Clear keeps
                // the container to a single graph. The graph is handed this player.
                smoothStreamingGraph = new SmoothStreamingGraph(this);
                SSGraphContainer.Children.Clear();
                SSGraphContainer.Children.Add(smoothStreamingGraph);
            }
        }

        #endregion

        #region Core

        //Setup the Event Handlers - So we know when someone clicks on the control.
        private void WireUp()
        {
            //Timer
            TimeUpdater.Interval = new TimeSpan(0, 0, 0, 0, 500);
            // The timer ticks twice a second. WireUp adds handlers each time it runs, so running
            // it twice on the same elements would fire each handler twice.
            TimeUpdater.Tick += new EventHandler(TimeUpdater_Tick);

            //Plain media until a stream is chosen.
            SetPlayerType(PlayerTypes.StandardME);
            // SetPlayerType above has made StandardME the VideoWindow, but MediaOpened is attached
            // to SSME anyway, so the graph is built whenever that element later opens a stream.
            if (SSME != null)
            {
                SSME.MediaOpened += new RoutedEventHandler(SSME_MediaOpened);
            }

            //-Only if the FullScreenButton was found in Skinfile (CanFullScreen).
            if (FullScreenButton != null)
            {
                // The full-screen event belongs to the whole host and is subscribed only when the
                // skin has a FullScreenButton; without the button, full-screen changes are not
                // handled here.
                Application.Current.Host.Content.FullScreenChanged += new EventHandler(Content_FullScreenChanged);
                FullScreenButton.MouseEnter += new MouseEventHandler(FullScreenButton_MouseEnter);
                FullScreenButton.MouseLeave += new MouseEventHandler(FullScreenButton_MouseLeave);
                FullScreenButton.MouseLeftButtonDown += new MouseButtonEventHandler(FullScreenButton_MouseLeftButtonDown);
                FullScreenButton.MouseLeftButtonUp += new MouseButtonEventHandler(FullScreenButton_MouseLeftButtonUp);
            }

            // Each block below wires an element only if the skin contains it. An element the skin
            // lacks gets no handlers and raises no error.
            if (PlayPauseButton != null)
            {
                PlayPauseButton.MouseLeftButtonDown += new MouseButtonEventHandler(PlayPauseButton_MouseLeftButtonDown);
                PlayPauseButton.MouseLeftButtonUp += new MouseButtonEventHandler(PlayPauseButton_MouseLeftButtonUp);
                PlayPauseButton.MouseEnter += new MouseEventHandler(PlayPauseButton_MouseEnter);
                PlayPauseButton.MouseLeave += new MouseEventHandler(PlayPauseButton_MouseLeave);
            }

            if (StopButton != null)
            {
                StopButton.MouseLeftButtonDown += new MouseButtonEventHandler(StopButton_MouseLeftButtonDown);
                StopButton.MouseLeftButtonUp += new MouseButtonEventHandler(StopButton_MouseLeftButtonUp);
                StopButton.MouseEnter += new MouseEventHandler(StopButton_MouseEnter);
                StopButton.MouseLeave += new MouseEventHandler(StopButton_MouseLeave);
            }

            if (MuteButton != null)
            {
                MuteButton.MouseLeftButtonDown += new MouseButtonEventHandler(MuteButton_MouseLeftButtonDown);
                MuteButton.MouseLeftButtonUp += new MouseButtonEventHandler(MuteButton_MouseLeftButtonUp);
                MuteButton.MouseEnter += new MouseEventHandler(MuteButton_MouseEnter);
                MuteButton.MouseLeave += new MouseEventHandler(MuteButton_MouseLeave);
            }

            if (VolumeUpButton != null)
            {
                VolumeUpButton.MouseLeftButtonDown += new MouseButtonEventHandler(VolumeUpButton_MouseLeftButtonDown);
                VolumeUpButton.MouseLeftButtonUp += new MouseButtonEventHandler(VolumeUpButton_MouseLeftButtonUp);
                VolumeUpButton.MouseEnter += new MouseEventHandler(VolumeUpButton_MouseEnter);
                VolumeUpButton.MouseLeave += new MouseEventHandler(VolumeUpButton_MouseLeave);
            }

            if (VolumeDownButton != null)
            {
                VolumeDownButton.MouseLeftButtonDown += new MouseButtonEventHandler(VolumeDownButton_MouseLeftButtonDown);
                VolumeDownButton.MouseLeftButtonUp += new MouseButtonEventHandler(VolumeDownButton_MouseLeftButtonUp);
                VolumeDownButton.MouseEnter += new MouseEventHandler(VolumeDownButton_MouseEnter);
                VolumeDownButton.MouseLeave += new MouseEventHandler(VolumeDownButton_MouseLeave);
            }

            if (TimeSlider != null)
            {
                TimeSlider.MouseLeftButtonDown += new MouseButtonEventHandler(TimeSlider_MouseLeftButtonDown);
            }

            if (PreviousButton != null)
            {
                PreviousButton.MouseLeftButtonUp += new MouseButtonEventHandler(PreviousButton_MouseLeftButtonUp);
            }

            if (NextButton != null)
            {
                NextButton.MouseEnter += new MouseEventHandler(NextButton_MouseEnter);
                NextButton.MouseLeave += new MouseEventHandler(NextButton_MouseLeave);
            }

            if (PlayerControls != null)
            {
                PlayerControls.MouseEnter += new MouseEventHandler(PlayerControls_MouseEnter);
                PlayerControls.MouseLeave += new MouseEventHandler(PlayerControls_MouseLeave);
            }

            if (ExpandButton != null)
            {
                ExpandButton.MouseLeftButtonDown += new MouseButtonEventHandler(ExpandButton_MouseLeftButtonDown);
            }

            if (TopMenu != null)
            {
                TopMenu.MouseLeave += new MouseEventHandler(TopMenu_MouseLeave);
            }

            if (EmbedButton != null)
            {
                EmbedButton.MouseEnter += new MouseEventHandler(EmbedButton_MouseEnter);
                EmbedButton.MouseLeave += new MouseEventHandler(EmbedButton_MouseLeave);
                EmbedButton.MouseLeftButtonDown += new MouseButtonEventHandler(EmbedButton_MouseLeftButtonDown);
            }

            //-Only if the GalleryButton was found in Skinfile.
            if (GalleryButton != null)
            {
                GalleryButton.MouseEnter += new MouseEventHandler(GalleryButton_MouseEnter);
                GalleryButton.MouseLeave += new MouseEventHandler(GalleryButton_MouseLeave);
                GalleryButton.MouseLeftButtonDown += new MouseButtonEventHandler(GalleryButton_MouseLeftButtonDown);
                GalleryButton.MouseLeftButtonUp += new MouseButtonEventHandler(GalleryButton_MouseLeftButtonUp);

                // The gallery's own panel and arrows are wired only inside this block, so a skin
                // with a Gallery but no GalleryButton gets none of their handlers.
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

                // As with the gallery, the catalog panel and its arrows are wired only when
                // CatalogButton exists.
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

            // The catalog loads asynchronously, so its items appear some time after WireUp returns.
            if (LoadDefault)
            {
                GetCatalogXML();
            }
        }
        #endregion

        #region Media

        //Chooses the skin's smooth streaming or plain media element as VideoWindow.
        public void SetPlayerType(string PlayerType)
        {
            // The state handler is removed from the old element before switching. Only the current
            // VideoWindow then reports state changes, and a repeated call does not attach the
            // handler twice.
            if (VideoWindow != null) { VideoWindow.CurrentStateChanged -= new RoutedEventHandler(VideoWindow_CurrentStateChanged); }
            // Any other PlayerType string leaves VideoWindow as it was. If the skin lacks the
            // chosen element, VideoWindow becomes null and no handler is attached.
            if (PlayerType == PlayerTypes.SSME) { VideoWindow = SSME; }
            else if (PlayerType == PlayerTypes.StandardME) { VideoWindow = StandardME; }
            if (VideoWindow != null) { VideoWindow.CurrentStateChanged += new RoutedEventHandler(VideoWindow_CurrentStateChanged); }
        }

        //Starts the media
        private void Play()
        {
            if (PlaySymbol_Hide != null) { PlaySymbol_Hide.Begin(); }
            if (PauseSymbol_Show != null) { PauseSymbol_Show.Begin(); }
            // VideoWindow must already be set, because Play and Pause do not check it.
            VideoWindow.Play();
        }

        //Pauses the media
        private void Pause()
        {
            if (PlaySymbol_Show != null) { PlaySymbol_Show.Begin(); }
            if (PauseSymbol_Hide != null) { PauseSymbol_Hide.Begin(); }
            VideoWindow.Pause();
        }

        //Stops the media
        public void Stop()
        {
            // Stop is public and checks VideoWindow, so calling it before any element has been
            // chosen does nothing.
            if (VideoWindow != null)
            {
                if (PlaySymbol_Show != null) { PlaySymbol_Show.Begin(); }
                if (PauseSymbol_Hide != null) { PauseSymbol_Hide.Begin(); }
                VideoWindow.Stop();
            }
        }

        //Sets the Playpausestate.
        private void SetPlayPauseState()
        {
            // The two elements report their state through different enums, so the comparison uses
            // the one that matches the element's type. Any state other than Playing, such as
            // Paused, Stopped or Buffering, leads to Play.
            if (VideoWindow is MediaElement ? VideoWindow.CurrentState == MediaElementState.Playing : VideoWindow.CurrentState == SmoothStreamingMediaElementState.Playing)
            {
                Pause();
            }
            else
            {
                Play();
            }
        }

        //Sets the volume (0 to 1) and moves the volume thumb with it.
        private void SetVolume(double volume)
        {
            // The value is clamped to the 0–1 range, so 1.05 becomes 1.0 and -0.05 becomes 0.
            VideoWindow.Volume = Math.Max(0.0, Math.Min(1.0, volume));
            // The thumb is placed from the clamped value: with VolumeThumbLeft 0 and
            // VolumeThumbMaxLeft 50, a volume of 0.5 puts it at 25.
            if (VolumeThumb != null) { Canvas.SetLeft(VolumeThumb, VolumeThumbLeft + ((VolumeThumbMaxLeft - VolumeThumbLeft) * VideoWindow.Volume)); }
        }

        //Hands the downloaded catalog to the custom library.
        private void BuildCatalogCustom(XDocument CatalogXML)
        {
            CustomLibrary.BuildCatalog(CatalogXML);
        }

        //Trial copies show the trial reminder.
        private void ShowReminder()
        {
            if (TrialText != null) { TrialText.Visibility = Visibility.Visible; }
        }

        #endregion
    }
}
