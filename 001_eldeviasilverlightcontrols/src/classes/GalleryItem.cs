/*
 * Gives a single gallery entry an abstract Canvas base, tied to either a MediaPlayerCS or an
 * ImageViewerCS depending on which constructor is used. As in the other base classes, a non-null
 * skin path makes the constructor call GetSkin. GetSkin reads the XAML resource, strips CRLF
 * pairs, parses the text into a Canvas, stores it as MainCanvas and adds it as a child. The rest
 * of the state is plain properties for media elements, caption text, video identifiers and
 * playback flags, which derived classes set and use; none of them is read here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.IO;
using System.Windows.Markup;
using System.Windows.Browser;
using System.Windows.Threading;
using Microsoft.Web.Media.SmoothStreaming;

namespace eldevia.silverlight.controls.classes
{
    public abstract class GalleryItem : Canvas
    {

        private Canvas _MainCanvas;
        private string _ControlXaml;
        private MediaPlayerCS _player;
        private ImageViewerCS _viewer;
        private Image _ClipImage;
        private MediaElement _mediaclip;
        private MediaElement _clip;
        private WriteableBitmap _wb;
        private Storyboard _Spin;
        private Canvas _Buffering;
        private TextBlock _Caption;
        private TextBlock _mediafailed;

        private string _VideoUri;
        private string _VideoID;
        private string _PlaceHolder;
        private string _CaptionText;
        private bool _isStream;
        private bool _isClosedCaption;
        /// <summary>
        /// Set to false explicitly, which matches the bool default; isStream and isClosedCaption
        /// also start false.
        /// </summary>
        private bool _PauseWhenSeeking = false;
        private DispatcherTimer _cliptimer;

        public abstract void GetXamlElements();

        protected GalleryItem() { }

        /// <summary>
        /// Only player is set here and viewer stays null; the other constructor does the reverse.
        /// The reference is stored before GetSkin runs, so an override can use it.
        /// </summary>
        public GalleryItem(MediaPlayerCS Player, string SkinPath)
        {
            player = Player;
            if (SkinPath != null)
                GetSkin(SkinPath);
        }

        public GalleryItem(ImageViewerCS Viewer, string SkinPath)
        {
            viewer = Viewer;
            if (SkinPath != null)
                GetSkin(SkinPath);
        }

        /// <summary>
        /// The base constructors call this method, so an override runs before the derived
        /// constructor body. Any value assigned only in that body is not yet set.
        /// </summary>
        public virtual void GetSkin(string skinpath)
        {
            StreamResourceInfo ri = Application.GetResourceStream(new Uri(skinpath, UriKind.Relative));
            TextReader _textReader = new StreamReader(ri.Stream);
            ControlXaml = _textReader.ReadToEnd();
            _textReader.Close();
            // If the skin's root element is not a Canvas, the as cast gives null, and that null is
            // stored in MainCanvas and passed to Children.Add.
            MainCanvas = XamlReader.Load(ControlXaml.Replace("\r\n", "")) as Canvas;
            Children.Add(MainCanvas);
        }

        #region Public_Properties
        public Canvas MainCanvas
        {
            get { return _MainCanvas; }
            set { _MainCanvas = value; }
        }
        /// <summary>
        /// This property is private, so derived classes cannot read the loaded skin text.
        /// </summary>
        private string ControlXaml
        {
            get { return _ControlXaml; }
            set { _ControlXaml = value; }
        }
        public MediaPlayerCS player
        {
            get { return _player; }
            set { _player = value; }
        }
        public ImageViewerCS viewer
        {
            get { return _viewer; }
            set { _viewer = value; }
        }
        public Image ClipImage
        {
            get { return _ClipImage; }
            set { _ClipImage = value; }
        }
        public MediaElement mediaclip
        {
            get { return _mediaclip; }
            set { _mediaclip = value; }
        }
        public MediaElement clip
        {
            get { return _clip; }
            set { _clip = value;}
        }
        public WriteableBitmap wb
        {
            get { return _wb; }
            set { _wb = value; }
        }
        public Storyboard Spin
        {
            get { return _Spin; }
            set { _Spin = value; }
        }
        public Canvas Buffering
        {
            get { return _Buffering; }
            set { _Buffering = value; }
        }
        public TextBlock Caption
        {
            get { return _Caption; }
            set { _Caption = value; }
        }
        public TextBlock mediafailed
        {
            get { return _mediafailed; }
            set { _mediafailed = value; }
        }
        /// <summary>
        /// VideoUri, VideoID, PlaceHolder and CaptionText are unvalidated strings that stay null
        /// until something sets them.
        /// </summary>
        public string VideoUri
        {
            get { return _VideoUri; }
            set { _VideoUri = value; }
        }
        public string VideoID
        {
            get { return _VideoID; }
            set { _VideoID = value; }
        }
        public string PlaceHolder
        {
            get { return _PlaceHolder; }
            set { _PlaceHolder = value; }
        }
        public string CaptionText
        {
            get { return _CaptionText; }
            set { _CaptionText = value; }
        }
        public bool isStream
        {
            get { return _isStream; }
            set { _isStream = value; }
        }
        public bool isClosedCaption
        {
            get { return _isClosedCaption; }
            set { _isClosedCaption = value; }
        }
        public bool PauseWhenSeeking
        {
            get { return _PauseWhenSeeking; }
            set { _PauseWhenSeeking = value; }
        }
        public DispatcherTimer cliptimer
		{
			get { return _cliptimer; }
			set { _cliptimer = value; }
		}
        #endregion
    }
}
