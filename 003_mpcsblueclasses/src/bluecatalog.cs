/*
 * Blue-skin catalog: the constructor passes the skin path to the base class and then looks up the
 * Canvas named CatalogItemContainer in MainCanvas, and Show and Hide switch its Visibility between
 * Visible and Collapsed.
 */
using System.Windows;
using System.Windows.Controls;
using eldevia.silverlight.controls.classes;

namespace mpcsblue.classes
{
    /// <summary>
    /// Catalog for the blue skin; its item container holds the bluecatalogitems that
    /// bluemedialibrary builds.
    /// </summary>
    public class bluecatalog : Catalog
    {
        private Canvas m_catalogItemContainer;

        public bluecatalog(string SkinPath) : base(SkinPath)
        {
            GetXamlElements();
        }

        public override void GetXamlElements()
        {
            // If no element has that name, or the element is not a Canvas, the as-cast leaves the
            // container null.
            CatalogItemContainer = MainCanvas.FindName("CatalogItemContainer") as Canvas;
        }

        public override void Show()
        {
            Visibility = Visibility.Visible;
        }

        public override void Hide()
        {
            Visibility = Visibility.Collapsed;
        }

        public override Canvas CatalogItemContainer
        {
            get { return m_catalogItemContainer; }
            set { m_catalogItemContainer = value; }
        }
    }
}
