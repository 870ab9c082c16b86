/*
 * Contract for a media library: a Canvas root, building the catalog from an XDocument, skin
 * loading and element lookup.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;

using System.Xml.Linq;

namespace eldevia.silverlight.controls.interfaces
{
    public interface IMediaLibrary
    {
       
        Canvas MainCanvas { get; set; }
        
        void BuildCatalog(XDocument CatalogXML);

        void GetSkin(string SkinPath);

        void GetXamlElements();
    }
}
