/*
 * Represents one catalog entry whose click fills the shared bluegallery with that entry's clip
 * canvases. The constructor stores the gallery and the item array, looks up the hover storyboards
 * and the caption, text and image elements in MainCanvas, and wires the mouse handlers. Hovering
 * plays the enter and leave storyboards, and a left click runs BuildGallery. Several catalog items
 * share one gallery, so each click replaces whatever another item put there.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows.Browser;
using System.Windows;

namespace mpcsblue.classes
{
    public class bluecatalogitem : eldevia.silverlight.controls.classes.CatalogItem
    {
        private Canvas[] m_galleryItems;
        private bluegallery m_gallery;
        private Storyboard m_mouseEnter;
        private Storyboard m_mouseLeave;
        private Image m_catalogImage;
        private TextBlock m_catalogCaption;
        private TextBlock m_catalogText;

        public bluecatalogitem(bluegallery curGal, Array items, string SkinPath):base(SkinPath)
        {
            gallery = curGal;
            // The cast requires the array to hold Canvas elements; bluemedialibrary passes a
            // Canvas[] built from its clips.
            GalleryItems = (Canvas[])items;

            GetXamlElements();
        }

        /// <summary>
        /// Each lookup uses as, so an element that is missing or of another type leaves its
        /// property null. bluemedialibrary writes the caption, text and image right after
        /// construction.
        /// </summary>
        public override void GetXamlElements()
        {
            Mouse_Enter = MainCanvas.FindName("Mouse_Enter") as Storyboard;
            Mouse_Leave = MainCanvas.FindName("Mouse_Leave") as Storyboard;
            CatalogItemImage = MainCanvas.FindName("ClipImage") as Image;
            CatalogItemCaption = MainCanvas.FindName("CatalogItemCaption") as TextBlock;
            CatalogItemText = MainCanvas.FindName("CatalogItemText") as TextBlock;

            MainCanvas.MouseEnter += new System.Windows.Input.MouseEventHandler(MainCanvas_MouseEnter);
            MainCanvas.MouseLeave += new System.Windows.Input.MouseEventHandler(MainCanvas_MouseLeave);
            MainCanvas.MouseLeftButtonDown += new MouseButtonEventHandler(MainCanvas_MouseLeftButtonDown);
        }

        public override void BuildGallery()
        {
            if (gallery.GalleryItemContainer != null)
            {
                double leftVal = 0;
                
                //remove all galleryItems first
                 gallery.GalleryItemContainer.Children.Clear();
                 // Width and Left are reset so the loop can grow the width from zero and the strip
                 // starts at its first item, whatever page the previous catalog was scrolled to.
                 // Clearing first also frees canvases left from an earlier click on this item,
                 // because an element that still has a parent can't be added again.
                 gallery.GalleryItemContainer.Width = 0;
                 Canvas.SetLeft(gallery.GalleryItemContainer,0);


                foreach (Canvas tmpCanv in GalleryItems)
                {
                    gallery.GalleryItemContainer.Children.Add(tmpCanv);

                    Canvas.SetLeft(tmpCanv, leftVal);
                    // Each item takes a 117-wide slot. With 7 items the lefts run from 0 to 702
                    // and the width ends at 819, and the gallery arrows use that width to decide
                    // how far they may page.
                    leftVal += 117;

                    gallery.GalleryItemContainer.Width += 117;
                }

                // If the container is null, the method does nothing and the gallery keeps its
                // current contents and visibility.
                gallery.Visibility = Visibility.Visible;
            }
        }

        public Canvas[] GalleryItems
        {
            get { return m_galleryItems; }
            set { m_galleryItems = value; }
        }

        public bluegallery gallery
        {
            get { return m_gallery; }
            set { m_gallery = value; }
        }

        public Storyboard Mouse_Enter
        {
            get { return m_mouseEnter; }
            set { m_mouseEnter = value; }
        }

        public Storyboard Mouse_Leave
        {
            get { return m_mouseLeave; }
            set { m_mouseLeave = value; }
        }

        public Image CatalogItemImage
        {
            get { return m_catalogImage; }
            set { m_catalogImage = value; }
        }

        public TextBlock CatalogItemCaption
        {
            get { return m_catalogCaption; }
            set { m_catalogCaption = value; }
        }

        public TextBlock CatalogItemText
        {
            get { return m_catalogText; }
            set { m_catalogText = value; }
        }

        #region Events
        
        void MainCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            BuildGallery(); 
        }
        
        void MainCanvas_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse_Leave.Begin();
        }

        void MainCanvas_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mouse_Enter.Begin();
        }
#endregion
    }
}
