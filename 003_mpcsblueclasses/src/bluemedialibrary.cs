/*
 * Assembles the media library view: a catalog control and the shared gallery placed inside a
 * Library canvas, then filled from catalog XML. The constructor looks up Library and the fade
 * storyboards, adds both controls to Library, and leaves Library as the only child of MainCanvas.
 * BuildCatalog(XDocument) turns each Clip element into a GalleryItemControl bound to the player
 * and groups each Catalog's clips into a bluecatalogitem that shares the one gallery. It lays
 * those items out in two columns and loads the first catalog into the gallery straight away. The
 * Show, Hide, catalog and gallery show and hide overrides are empty.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using eldevia.silverlight.controls;
using eldevia.silverlight.controls.classes;
using eldevia.silverlight.controls.controls;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace mpcsblue.classes
{
    public class bluemedialibrary : MediaLibrary
    {
        private bluegallery m_gallery;
        private bluecatalog m_catalog;
        private Canvas m_library;
        private Storyboard m_fadeIn;
        private Storyboard m_fadeOut;
        private ImageSource m_catalogImage;

        public bluemedialibrary(bluecatalog curCat, bluegallery curGal, MediaPlayerCS Player, string SkinPath)
            :base(Player,SkinPath)
        {
            CatalogControl = curCat;
            GalleryControl = curGal;

            // GetXamlElements runs while Library is still inside MainCanvas, before the clear
            // below.
            GetXamlElements();
          
            Library.Children.Add(CatalogControl);
            Library.Children.Add(GalleryControl);
          
            // After the clear, MainCanvas holds Library alone, with the catalog and gallery inside
            // it.
            MainCanvas.Children.Clear();
            MainCanvas.Children.Add(Library);

            this.MouseEnter += new System.Windows.Input.MouseEventHandler(bluemedialibrary_MouseEnter);
            this.MouseLeave += new System.Windows.Input.MouseEventHandler(bluemedialibrary_MouseLeave);
        }

        /// <summary>
        /// This overload is empty; catalogs are built only through the XDocument overload.
        /// </summary>
        public override void BuildCatalog()
        {

 	    }

        /// <summary>
        /// Builds a bluecatalogitem per Catalog of the player's catalog XML, its gallery items
        /// playing in Player, in two columns as the player's own catalog.
        /// </summary>
        public override void BuildCatalog(XDocument CatalogXML)
        {
            // When toggle is true, the next item goes in the left column. The top advances only
            // after a right-column item.
            bool toggle = true;
            double catalogItemTop = 8;

            // Clearing first lets a repeated call replace the list. It also makes the Count test
            // below true for the first catalog.
            CatalogControl.CatalogItemContainer.Children.Clear();

            foreach (XElement item in CatalogXML.Elements("Catalogs").Elements("Catalog"))
            {
                // The array grows by one per clip, so a Catalog with no Clip elements yields an
                // empty array and an empty gallery.
                Canvas[] myClips = new Canvas[0];
                foreach (XElement clip in item.Elements("Clips").Elements("Clip"))
                {
                    GalleryItemControl mediaClip = new GalleryItemControl(Player);
                    // The id attribute is optional. The Caption, Uri, PlaceHolder, PlayerCaption
                    // and Thumb elements must exist, because their Value is read directly.
                    if (clip.Attribute("id") != null) mediaClip.VideoID = clip.Attribute("id").Value;
                    ((TextBlock)mediaClip.FindName("Caption")).Text = clip.Element("Caption").Value;
                    mediaClip.VideoUri = clip.Element("Uri").Value;
                    mediaClip.PlaceHolder = clip.Element("PlaceHolder").Value;
                    mediaClip.CaptionText = clip.Element("PlayerCaption").Value;
                    // An empty Thumb leaves the clip image as the skin set it.
                    if (clip.Element("Thumb").Value != string.Empty)
                        ((Image)mediaClip.FindName("ClipImage")).Source = new BitmapImage(new Uri(clip.Element("Thumb").Value, UriKind.RelativeOrAbsolute));
                    // A clip counts as a stream unless MediaType is present and exactly HTTP.
                    // ClosedCaption and PauseWhenSeeking are on only for the exact text TRUE, so
                    // lowercase true or a missing element both mean off.
                    mediaClip.isStream = clip.Element("MediaType") == null || clip.Element("MediaType").Value != "HTTP";
                    mediaClip.isClosedCaption = clip.Element("ClosedCaption") != null && clip.Element("ClosedCaption").Value == "TRUE";
                    mediaClip.PauseWhenSeeking = clip.Element("PauseWhenSeeking") != null && clip.Element("PauseWhenSeeking").Value == "TRUE";
                    Array.Resize(ref myClips, myClips.Length + 1);
                    // Storing into a Canvas[] requires GalleryItemControl to be a Canvas;
                    // bluecatalogitem casts the array back to Canvas[].
                    myClips[myClips.Length - 1] = mediaClip;
                }

                bluecatalogitem catalogItem = new bluecatalogitem(GalleryControl, myClips, "mpcsblue;component/skins/bluecatalogitem.xaml");
                catalogItem.CatalogItemCaption.Text = item.Element("Caption").Value;
                catalogItem.CatalogItemText.Text = item.Element("Text").Value;
                if (item.Element("Thumb").Value != string.Empty)
                    catalogItem.CatalogItemImage.Source = new BitmapImage(new Uri(item.Element("Thumb").Value, UriKind.RelativeOrAbsolute));

                // Only the first catalog fills the gallery here, while the container is still
                // empty; the others fill it when clicked.
                if (CatalogControl.CatalogItemContainer.Children.Count == 0) catalogItem.BuildGallery();
                CatalogControl.CatalogItemContainer.Children.Add(catalogItem);
                Canvas.SetLeft(catalogItem, toggle ? 10 : 375);
                Canvas.SetTop(catalogItem, catalogItemTop);
                // Example: items one and two sit at top 8, at left 10 and 375; items three and
                // four sit at top 126; item five sits at top 244.
                if (!toggle) catalogItemTop = catalogItemTop + 118;
                toggle = !toggle;
            }
        }

        public override void GetXamlElements()
        {
            Library = MainCanvas.FindName("Library") as Canvas;
            FadeIn = MainCanvas.FindName("FadeIn") as Storyboard;
            FadeOut = MainCanvas.FindName("FadeOut") as Storyboard;
        }

        public override void Show()
        {
        }

        public override void Hide()
        {
            
        }

        public override void HideCatalog()
        {
           
        }

        public override void HideGallery()
        {
            
        }

        public override void ShowCatalog()
        {
            
        }

        public override void ShowGallery()
        {
            
        }

        public bluegallery GalleryControl
        {
            get { return m_gallery; }
            set { m_gallery = value; }
        }

        public bluecatalog CatalogControl
        {
            get { return m_catalog; }
            set { m_catalog = value; }
        }

        public Canvas Library
        {
            get { return m_library; }
            set { m_library = value; }
        }

        public Storyboard FadeIn
        {
            get { return m_fadeIn; }
            set { m_fadeIn = value; }
        }

        public Storyboard FadeOut 
        {
            get { return m_fadeOut; }
            set { m_fadeOut = value; }
        }

        private ImageSource CatalogImage 
        {
            get { return m_catalogImage; }
            set { m_catalogImage = value; }
        }

        #region Events
        void bluemedialibrary_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        void bluemedialibrary_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }
    #endregion
    }
}
