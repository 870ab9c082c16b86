/*
 * Gives catalog entries an abstract Canvas base that builds its visual tree from a XAML skin
 * packaged as an application resource. A constructor given a non-null skin path calls GetSkin.
 * GetSkin reads the resource text, parses it into a Canvas, keeps that Canvas as MainCanvas and
 * adds it as this element's child. The other properties are plain slots for media, viewer and
 * buffering parts that derived classes set; nothing here reads them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.IO;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Browser;
using System.Windows.Threading;
using Microsoft.Web.Media.SmoothStreaming;

namespace eldevia.silverlight.controls.classes
{
    public abstract class CatalogItem : Canvas 
    {
        private MediaPlayerCS _player;
        private ImageViewerCS _viewer;
        private MediaElement _mediaclip;
        private MediaElement _clip;
        private WriteableBitmap _wb;
        private Storyboard _Spin;
        private Canvas _Buffering;
        private DispatcherTimer _cliptimer;
        private TextBlock _mediafailed;
        private Canvas _MainCanvas;
        private string _ControlXaml;

        /// <summary>
        /// Abstract hooks with no caller in this class, so a derived class decides when they run.
        /// </summary>
        public abstract void GetXamlElements();

        public abstract void BuildGallery();

        protected CatalogItem() { }

        /// <summary>
        /// A null SkinPath skips GetSkin, which leaves MainCanvas and ControlXaml null and the
        /// Canvas with no children.
        /// </summary>
        public CatalogItem(string SkinPath)
        {
            if (SkinPath != null)
                GetSkin(SkinPath);
        }

        public CatalogItem(string SkinPath, ImageViewerCS viewer)
        {
            // viewer is assigned before GetSkin, so an override of GetSkin can already use it.
            this.viewer = viewer;
            if (SkinPath != null)
                GetSkin(SkinPath);
        }

        /// <summary>
        /// The constructors call this method, so an override runs before the derived class's own
        /// constructor body has run.
        /// </summary>
        public virtual void GetSkin(string skinpath)
        {
            StreamResourceInfo ri = Application.GetResourceStream(new Uri(skinpath, UriKind.Relative));
            TextReader _textReader = new StreamReader(ri.Stream);
            ControlXaml = _textReader.ReadToEnd();
            _textReader.Close();
            // Only CRLF pairs are removed: "<Canvas>\r\n<Grid/>" becomes "<Canvas><Grid/>", while
            // lone LF characters stay. The as cast gives null if the root element is not a Canvas.
            MainCanvas = XamlReader.Load(ControlXaml.Replace("\r\n", "")) as Canvas;
            Children.Add(MainCanvas);
        }

        #region Public_Properties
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
        public MediaElement mediaclip
        {
            get { return _mediaclip; }
            set { _mediaclip = value; }
        }
        public MediaElement clip
        {
            get { return _clip; }
            set { _clip = value; }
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
        public DispatcherTimer cliptimer
        {
            get { return _cliptimer; }
            set { _cliptimer = value; }
        }
        public TextBlock mediafailed
        {
            get { return _mediafailed; }
            set { _mediafailed = value; }
        }

        /// <summary>
        /// Assigning this property does not add the Canvas to Children; only GetSkin does that.
        /// </summary>
        public Canvas MainCanvas
        {
            get { return _MainCanvas; }
            set { _MainCanvas = value; }
        }
        public string ControlXaml
        {
            get { return _ControlXaml; }
            set { _ControlXaml = value; }
        }
        #endregion
    }
}
