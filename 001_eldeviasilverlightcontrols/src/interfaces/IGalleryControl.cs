/*
 * Contract for a gallery control with a Canvas root, skin loading and element lookup.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;


namespace eldevia.silverlight.controls.interfaces
{
    public interface IGalleryControl
    {

        Canvas MainCanvas { get; set; }

        void GetSkin(string skinpath);

        void GetXamlElements();
      
       
    }
}
