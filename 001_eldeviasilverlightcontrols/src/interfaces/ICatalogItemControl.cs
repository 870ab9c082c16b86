/*
 * Contract for a catalog item that also exposes its raw skin XAML, an array of gallery item
 * canvases and a BuildGallery step.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;


namespace eldevia.silverlight.controls.interfaces
{
    public interface ICatalogItemControl
    {

        Canvas MainCanvas { get; set; }

        string ControlXaml { get; set; }

        Canvas[] GalleryItems { get; set; }
        void GetSkin(string skinpath);

        void GetXamlElements();

        void BuildGallery();

    }
}
