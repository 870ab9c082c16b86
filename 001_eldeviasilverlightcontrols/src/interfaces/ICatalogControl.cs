/*
 * Contract for a catalog control: a Canvas root, skin loading from a path, and element lookup.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;


namespace eldevia.silverlight.controls.interfaces
{
    public interface ICatalogControl
    {
      
         Canvas MainCanvas { get; set; }

        void GetSkin(string skinpath);

        void GetXamlElements();

    }
}
