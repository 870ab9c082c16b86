/*
 * Holds the instance state of MediaPlayerCS, a partial class deriving from Canvas: references to
 * the media elements, to many named Canvas, TextBlock, TextBox, Button, RadioButton and
 * HyperlinkButton controls, and to a large set of Storyboards, plus flags, sizes and drag
 * coordinates. Only three fields get initializers here: ScaleXFactor, ScaleYFactor and isTrial.
 * Every other reference starts null, every number zero and every flag false until something
 * assigns it. Any member of the class can read or change any of these fields, whichever partial
 * declaration it sits in, so they work as one shared state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.ComponentModel;
using Microsoft.Web.Media.SmoothStreaming;
using System.Windows.Browser;
using eldevia.silverlight.controls.classes;

namespace eldevia.silverlight.controls
{
    public partial class MediaPlayerCS : Canvas
    {
        #region Global declarations.
        /// <summary>
        /// Both URIs start null. The names pair them with the smooth-streaming element and the
        /// separate audio MediaElement declared below.
        /// </summary>
        private Uri videoSourceUri, audioSourceUri;
        /// <summary>
        /// Public and uninitialized, so code outside the class can replace it, and it stays null
        /// until something assigns it.
        /// </summary>
        public Members CurrentMember;
        private bool autoPlay;
        private double scaleWidth, scaleHeight;
        private string placeholderSource, captionText;
        /// <summary>
        /// DefaultValueAttribute only records metadata. It does not set either field, so both still
        /// start false. In a multi-variable declaration the attribute applies to both
        /// showcatalogbutton and showgallerybutton.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        private bool showcatalogbutton, showgallerybutton;
        /// <summary>
        /// Public and uninitialized. A lookup before assignment would hit a null dictionary, so
        /// callers must assign it before reading from it.
        /// </summary>
        public IDictionary<string, string> MediaParams;
        private string skinSource;

        /// <summary>
        /// The caption canvas, its text block and its toggle button are kept as separate
        /// references, so each one can be shown or hidden on its own.
        /// </summary>
        private Canvas ClosedCaption;
        private TextBlock ClosedCaptionText;
        private Canvas ClosedCaptionButton, TopMenu, AttachButton, NewCatalogButton, NewItemButton,
				EmbedButton, RecordButton, SocialButton, HDButton, CloseNewCatalog, NewMedia, CloseNewMedia, Attach, Embed, CloseEmbed, Record,
				CloseRecord, Social, CloseSocial, HD, CloseHD;

        Canvas LayoutRoot;

        MediaLibrary _mediaLibrary;

        Canvas VideoPlayerControls;

        /// <summary>
        /// A DispatcherTimer raises Tick on the UI dispatcher thread, so its handlers can touch the
        /// UI fields in this class directly.
        /// </summary>
        DispatcherTimer _timerVideo;
        /// <summary>
        /// Defaults to TimeSpan.Zero until assigned.
        /// </summary>
        TimeSpan _initialPosition;

        private double scale, newScale;
        private ScaleTransform s;

        private Canvas BackgroundControls;

        /// <summary>
        /// Two playback paths are held at once: an adaptive smooth-streaming element and a plain
        /// MediaElement.
        /// </summary>
        private SmoothStreamingMediaElement smoothPlayer;
        private MediaElement audioPlayer;

        /// <summary>
        /// Typed as object, so it can hold either the smooth-streaming element or a MediaElement.
        /// Any use needs a cast or type check first.
        /// </summary>
        private object inactiveMedia;

        private Canvas BackgroundControlBar,
                        PlayPause,
                        Rewind,
                        FastForward,
                        Scrubber,
                        Volume,
                        PlayPause_Play,
                        PlayPause_Pause,
                        Scrubber_Buffer,
                        FS,
                        InLink;

        Storyboard NewCatalog;

        /// <summary>
        /// windowToggle, fullScreenToggle and _IsFullScreen are three independent flags, all
        /// starting false. Nothing here keeps them consistent with one another.
        /// </summary>
        bool windowToggle;

        bool fullScreenToggle;

        bool _IsFullScreen;

        Canvas SSGraph;
        Canvas SSGraphButton, GalleryButton, CatalogButton;
        public Canvas Gallery;
        Canvas Catalog;
        bool GalleryOpen;
        TextBlock NowPlaying;
        TextBlock SSGraphIcon;
        Canvas SSGraphPanel, SamplesPanel;
        Storyboard SSGraphBounce;
        Storyboard GraphOut;
        Storyboard SamplesBounce;
        Storyboard Clock;
        bool SSGraphOpen;

        Canvas ErrorArea;
        TextBlock ErrorCode;
        bool errorDetails;
        ChildWindow eWindow;

        ChildWindow eeWindow;

        /// <summary>
        /// foundErrors starts false and _ErrorCode starts null, so code that reads the code text
        /// must handle the case where nothing has been recorded.
        /// </summary>
        bool foundErrors;
        string _ErrorCode;

        TextBlock StandardQuality,
                  SmoothQuality;

        Storyboard SmoothStreamingOut;

        TextBlock QualityLabel, StandardQualityCheck, SmoothQualityCheck;

        bool qualityMenu;

        Canvas SliderQueue;

        SmoothStreamingGraph smoothStreamingGraph;
        TextBlock GraphTitle;
        /// <summary>
        /// A string holding the graph mode; it is null until assigned.
        /// </summary>
        string graphMode;

        TextBlock BandwidthDisplay, BufferDisplay, BitrateDisplay;

        Rectangle dot;
        Rectangle caption;
        double bw;

        Canvas ControlsInfo;
        Canvas InfoPanel, CatalogPanel, CatalogItems;
        TextBlock InfoText;
        Canvas CatalogScroll;

        Storyboard ControlsOutBounce;
        Storyboard ControlsIn;
        Storyboard ControlsOut;
        Storyboard PanelIn;
        Storyboard PanelOverlay;
        Storyboard LaunchNewCatalog;
        Storyboard DismissNewCatalog;
        Storyboard LaunchNewMediaPanel;
        Storyboard DismissNewMediaPanel;
        Storyboard InfoVisible;
        Storyboard InfoInvisible;
        Storyboard LaunchAttach;
        Storyboard DismissAttach;
        Storyboard LaunchEmbed;
        Storyboard DismissEmbed;
        Storyboard LaunchRecord;
        /// <summary>
        /// Referenced by the name DismisssRecord, with three s characters. Lookups and uses must
        /// match this exact spelling.
        /// </summary>
        Storyboard DismisssRecord;
        Storyboard LaunchSocial;
        Storyboard DismissSocial;
        Storyboard LaunchHD;
        Storyboard DismissHD;
        Storyboard CatScrollDown;
        Storyboard CatScrollUp;
        Storyboard LaunchCatalog;
        Storyboard DismissCatalog;
        Storyboard Publish;
        Storyboard mediaItemBounce;
        Storyboard ShowCaption, HideCaption, ShowTopMenu, HideTopMenu, ShowQualityMenu, HideQualityMenu, ShowError, HideError,
                   ShowSSGraph, HideSSGraph, ShowGallery, HideGallery, ShowNowPlaying, HideNowPlaying, VolumeIn, VolumeOut, BufferingBounce;

        /// <summary>
        /// Drag state for the player. The starting point, the offset and the BeingDragged flag live
        /// in fields so the values survive between separate mouse event calls.
        /// </summary>
        double xAxis;
        double yAxis;
        Point ofs;
        bool BeingDragged;

        /// <summary>
        /// Size captured at the start of an operation, so later steps can work from the original
        /// dimensions.
        /// </summary>
        double startWidth;
        double startHeight;

        /// <summary>
        /// A second, separate set of drag fields for a panel. It lets a panel drag and a player
        /// drag keep their own offsets and flags.
        /// </summary>
        double panelAxis;
        Point panelOffset;
        bool PanelBeingDragged;
        double panelStartX, panelStartY, panelStartWidth;

        Storyboard ShowHelp, HideHelp;

        Canvas HelpPanel, HelpButton, NetTestPanel, NetTestButton;

        Storyboard LaunchNetTest, DismissNetTest, NTBounce, NTHover1, NTHover2, NTUnhover1, NTUnhover2, NTUnhover3,
                   NTBright, SpeedIn, SpeedOut, ResultIn, ResultOut, HelpBounce;

        Path catalogArrow;

        Storyboard ArrowUp, ArrowDown, ShowAttachedVideo, HideAttachedVideo, ThumbnailIn, ThumbnailOut, ShareIn, ShareOut, HDOn, HDOff;

        /// <summary>
        /// Both values start at zero, so any ratio or scale computed from them before assignment
        /// would divide by zero.
        /// </summary>
        double thumbnailWidth, thumbnailHeight;

        /// <summary>
        /// Lowercase placeholderImage is a different field from PlaceholderImage further down,
        /// because C# names are case-sensitive. The same holds for placeholderBrush versus
        /// PlaceHolder.
        /// </summary>
        Image placeholderImage;
        ImageBrush placeholderBrush;

        Storyboard NewMediaStep1, NewMediaStep2, NewMediaStep3, NewMediaStepBack1, NewMediaStepBack2, NewMediaStepBack3,
                   UploadIn, UploadOut, UploadProgress, EmbedCopy, EmbedCopied, SocialHover, SocialLeave,
                   RecordIn, RecordOut, PublishIn, PublishOut, CatalogItemBounce;

        TextBox UploadError, MediaTitle, MediaDescription, MediaURL, MediaTags;
        Button CloseN;

        Storyboard _LoadError;
        Storyboard _RemoveError;

        TextBox RecordError;
        Button CloseRecordError;

        TextBox EmbedError;
        TextBox MediaThumbnailURL;

        ComboBox ddlIneraction;

        Button NewMediaSubmit;
        Button NewMediaBack;
        Button NewMediaCancel;
        Button NetTestClose;

        Path arrow;

        Storyboard FadeError;
        Storyboard FadeErrorOut;

        /// <summary>
        /// Starts false.
        /// </summary>
        bool NewMediaToggle;

        Button SubmitCloseNewCatalog;

        TextBox failedBuffers;

        Storyboard FreakOut;
        Storyboard CalmDown;

        Canvas RecordPanel;

        TextBox RecordRec;
        TextBox RecordPublish;

        Canvas RecordOptions;

        Storyboard RecordVideoIn, RecordVideoOut, RecordAudioIn, RecordAudioOut;

        Canvas RecordQuality;

        Storyboard RecordHQIn, RecordHQOut, RecordLQIn, RecordLQOut;

        RadioButton _RecordVideoOnly, _RecordAudioOnly, _RecordVideoAudio, _RecordPublish, _RecordRecordHQ, _RecordRecordLQ;

        Storyboard RecordControl;
        Storyboard PublishControl;

        /// <summary>
        /// Starts false.
        /// </summary>
        bool publish;

        Border AttachBorder;

        VideoBrush AttachVideo;
        VideoBrush thumbnail;

        Canvas AttachedMediaPanel;

        Storyboard launchAttachedMedia;
        Storyboard dismissAttachedMedia;

        Storyboard DiscoverSpeed;
        Storyboard PlayHelp;

        HyperlinkButton HelpLink1;
        HyperlinkButton HelpLink2;
        HyperlinkButton HelpLink3;
        HyperlinkButton HelpLink4;

        Storyboard NTHover3;
        Storyboard NTDim;

        Storyboard PlayerControls_Leave, PlayPauseButton_Enter, PlayPauseButton_Leave, PlayPauseButton_Down,
                   PlayPauseButton_Up, PlaySymbol_Show, PlaySymbol_Hide, PauseSymbol_Show, PauseSymbol_Hide,
                   StopButton_Enter, StopButton_Leave, StopButton_Down, StopButton_Up, MuteButton_Enter,
                   MuteButton_Leave, MuteButton_Down, MuteButton_Up, MuteOff_Show, MuteOff_Hide, MuteOn_Show,
                   MuteOn_Hide, FullScreenButton_Enter, FullScreenButton_Leave, FullScreenButton_Down,
                   FullScreenButton_Up, PreviousButton_Enter, PreviousButton_Leave, PreviousButton_Down,
                   PreviousButton_Up, NextButton_Enter, NextButton_Leave, NextButton_Down, NextButton_Up,
                   VolumeUpButton_Enter, VolumeUpButton_Leave, VolumeDownButton_Enter, VolumeDownButton_Leave,
                   VolumeUpButton_Up, VolumeUpButton_Down, VolumeDownButton_Up, VolumeDownButton_Down, VolumeThumb_Up,
                   VolumeThumb_Down, CatalogButton_Enter, CatalogButton_Leave, CatalogButton_Up, CatalogButton_Down,
                   CatalogUpButton_Up, CatalogUpButton_Down, CatalogDownButton_Up, CatalogDownButton_Down,
                   CatalogUpButton_Enter, CatalogUpButton_Leave, CatalogDownButton_Enter, CatalogDownButton_Leave,
                   GalleryButton_Enter, GalleryButton_Leave, GalleryButton_Up, GalleryButton_Down, GalleryLeft_Enter,
                   GalleryLeft_Leave, GalleryRight_Enter, GalleryRight_Leave, GalleryLeft_Up, GalleryLeft_Down,
                   GalleryRight_Up, GalleryRight_Down, TimeThumb_Up, TimeThumb_Down, BufferingArea_Buffer, MenuFade_In,
                   MenuFade_Out, NewCatMouse_Enter, NewCatMouse_Leave, NewItemMouse_Enter, NewItemMouse_Leave,
                   AttachMouse_Enter, AttachMouse_Leave, EmbedMouse_Enter, EmbedMouse_Leave, RecordMouse_Enter,
                   RecordMouse_Leave, SocialMouse_Enter, SocialMouse_Leave, HDMouse_Enter, HDMouse_Leave,
                   NewMedia_Enter, NewMedia_Leave, NewCatalog_Enter, NewCatalog_Leave, Attach_Enter, Attach_Leave,
                   EmbedArea_Enter, EmbedArea_Leave, RecordArea_Enter, RecordArea_Leave, SocialArea_Enter,
                   SocialArea_Leave, HDArea_Enter, HDArea_Leave, NotLoggedIn_Show, CopyLinkMouse_Enter,
                   CopyLinkMouse_Leave, CopyEMBMouse_Enter, CopyEMBMouse_Leave, CopyLink_MouseUp, CopyLink_MouseDown,
                   CopyEMB_MouseUp, CopyEMB_MouseDown, CaptureStart_Enter, CaptureClose_Enter, ExpandPlayer,
                   ShrinkPlayer, PlayButtonCenterEnter, PlayButtonCenterLeave;
        /// <summary>
        /// This second group of references uses different names for element types already declared
        /// above. SSME is a separate field from smoothPlayer, and StandardME is separate from
        /// audioPlayer, so assigning one leaves the other null.
        /// </summary>
        ScaleTransform SkinScale;
        SmoothStreamingMediaElement SSME;
        MediaElement StandardME;
        /// <summary>
        /// MainBrush and CaptureBrush are separate VideoBrush fields from AttachVideo and
        /// thumbnail.
        /// </summary>
        VideoBrush MainBrush, CaptureBrush;
        Border CaptureBorder;
        TextBlock txtPoweredBy, TrialText, DownloadProgressText, CurrentTimeText, TotalTimeText, BufferingText,
                  CaptionTextBlock, CatLoading, NotLoggedIn, PixelText;
        Canvas PlayButtonCenter, ExpandButton, MediaLibraryContainer, PlayerControls, MuteButton, StopButton,
               FullScreenButton, NextButton, PreviousButton, PlayPauseButton, Buffering, BufferingArea, CaptionArea,
               TimeSlider, TimeThumb, TimeLine, TimeBalloon, VolumeSlider, VolumeThumb, VolumeDownButton,
               VolumeUpButton, CatalogItemContainer, CatalogUpButton, CatalogDownButton, SkinViewer, CopyEMBButton,
               CopyLinkButton, SSGraphContainer, CaptureStart;
        /// <summary>
        /// PlaceholderImage is distinct from placeholderImage declared earlier; the two differ only
        /// in letter case.
        /// </summary>
        Image PlaceholderImage;
        Rectangle DownloadProgressSlider, TimeSlider_Highlight;
        Path GalleryLeft, GalleryRight;
        TextBox NewGalleryItemTitle, GalleryItemThumbNail, GalleryItemPlaceHolder, GalleryItemClipURL,
                GalleryItemDescription, NewCatalogTitle, CatalogThumbNail, CatalogDescription, URLText, EMBText;
        ComboBox GalleryItemCatalog;
        Button GetGalleryThumbNail, GetGalleryPlaceHolder, GetGalleryItemClipURL, UploadGallery, GetCatalogThumbnail,
               SaveCatalog, AttachMedia;
        RadioButton OptionBlueSkin, OptionLarge, OptionMedium, OptionSmall, OptionStandardSkin;
        HyperlinkButton btnEmail, btnFaceBook, btnMySpace, btnTwitter;
        /// <summary>
        /// The only Storyboard here with public access, so outside code can start or stop it
        /// directly.
        /// </summary>
        public Storyboard PlayerControls_Enter;
        /// <summary>
        /// Internal, so other types in the same assembly can reach this brush.
        /// </summary>
        internal ImageBrush PlaceHolder;
        /// <summary>
        /// Public, so code outside the class can read or replace the gallery item container. The
        /// same holds for TextTimeBalloon.
        /// </summary>
        public Canvas GalleryItemContainer;
        public TextBlock TextTimeBalloon;

        Canvas MainCanvas;
        /// <summary>
        /// Both strings start null.
        /// </summary>
        string ControlXaml;
        string UserDefinedSkin;
        /// <summary>
        /// ScaleXFactor and ScaleYFactor are the only numeric fields with initial values. The saved
        /// pre-full-screen size, the slider widths and the thumb positions all start at zero until
        /// measured or assigned.
        /// </summary>
        double ScaleXFactor = 0.00125, ScaleYFactor = 0.00166, BeforeFullScreenWidth, BeforeFullScreenHeight, DownloadSliderWidth,
               TimeSliderWidth, TimeThumbLeft, TimeThumbMaxLeft, TimeSlider_HighlightWidth, VolumeThumbLeft, VolumeThumbMaxLeft;
        /// <summary>
        /// All five flags start false, including CanFullScreen and LoadDefault.
        /// </summary>
        bool CanFullScreen, LoadDefault, isSharePoint, PlayerExpanded, HasCustomLibrary;
        /// <summary>
        /// The only flag that starts true.
        /// </summary>
        bool isTrial = true;
        /// <summary>
        /// Starts null. It is separate from _mediaLibrary, and HasCustomLibrary is a separate flag
        /// that starts false.
        /// </summary>
        MediaLibrary CustomLibrary;
        #endregion
	}
}
