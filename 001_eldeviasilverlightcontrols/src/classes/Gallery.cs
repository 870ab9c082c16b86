/*
 * Gives galleries an abstract Canvas base that loads its look from a XAML skin resource in the
 * same way as the item base classes. Derived classes must supply Show, Hide and a
 * GalleryItemContainer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.IO;
using System.Windows.Markup;
using System.Windows.Browser;
using System.Windows.Threading;
using Microsoft.Web.Media.SmoothStreaming;


namespace eldevia.silverlight.controls.classes
{
    public abstract class Gallery : Canvas
    {
        private Canvas _MainCanvas;
        private string _ControlXaml;

        public abstract void GetXamlElements();

        protected Gallery() { }

        /// <summary>
        /// With a null SkinPath no skin is loaded, so MainCanvas stays null and nothing is added to
        /// Children.
        /// </summary>
        public Gallery(string SkinPath)
        {
            if (SkinPath != null)
                GetSkin(SkinPath);
        }

        public virtual void GetSkin(string skinpath)
        {
            StreamResourceInfo ri = Application.GetResourceStream(new Uri(skinpath, UriKind.Relative));
            TextReader _textReader = new StreamReader(ri.Stream);
            ControlXaml = _textReader.ReadToEnd();
            _textReader.Close();
            MainCanvas = XamlReader.Load(ControlXaml.Replace("\r\n", "")) as Canvas;
            Children.Add(MainCanvas);
        }
 
        #region Public_Properties
        /// <summary>
        /// This property is private, so the raw skin text can be reached only inside Gallery.
        /// Unlike CatalogItem's, derived classes cannot read it.
        /// </summary>
        private string ControlXaml
        {
            get { return _ControlXaml; }
            set { _ControlXaml = value; }
        }
        public Canvas MainCanvas
        {
            get { return _MainCanvas; }
            set { _MainCanvas = value; }
        }

        public abstract void Show();
        public abstract void Hide();
        public abstract Canvas GalleryItemContainer { get; set; }
        #endregion
    }
}
